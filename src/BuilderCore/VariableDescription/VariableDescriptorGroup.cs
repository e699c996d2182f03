using System;
using System.Text.RegularExpressions;
using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;

namespace torneTec.Veos.Common.Libraries.BuilderCore.VariableDescription
{
    /// <summary>
    /// Represents a structure element for grouping variables in one hierarchy level.
    /// </summary>
    public class VariableDescriptorGroup : VariableDescriptorHierarchyBase, IVariableDescriptorGroup
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VariableDescriptorGroup"/>.
        /// </summary>
        /// <param name="owner">The owning instance that also implements <see cref="IVariableDescriptorHierarchy"/>.</param>
        /// <param name="readableName">C-Identifier of the variable group.</param>
        public VariableDescriptorGroup(IVariableDescriptorHierarchy owner, string readableName)
            : base(owner)
        {
            // Assigning through the property applies the C-identifier check at construction, so an
            // invalid name throws here.
            ReadableName = readableName;
        }

        private string readableName;
        /// <summary>
        /// C-Identifier used to identify variable.
        /// </summary>
        /// <exception cref="ArgumentException">The value passed to the property setter (<paramref name="value"/>) is no valid C-Identifier.</exception>
        public string ReadableName
        {
            get { return readableName; }
            set
            {
                // The normalized form is matched, but the value is stored as given.
                if (value == null || !CIdentifierRegularExpression.IsMatch(value.Normalize()))
                    throw new ArgumentException("Value must be a valid C-Identifier.");

                readableName = value;
            }
        }

        private const string HeadPatternCIdentifier = "[_a-zA-Z]";
        private const string TailPatternCIdentifier = "[_a-zA-Z0-9]";
        private const string ZeroOrUnlimitedTimes = "*";
        private const string LineStart = "^";
        private const string LineEnd = "$";
        /// <summary>
        /// Matches ASCII C identifiers only: "_a1" and "Speed" pass, while "1a" and "a-b" are
        /// rejected.
        /// </summary>
        private static readonly Regex CIdentifierRegularExpression = new Regex(LineStart + HeadPatternCIdentifier + TailPatternCIdentifier + ZeroOrUnlimitedTimes + LineEnd);
    }
}
