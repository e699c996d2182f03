using System;
using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;
using torneTec.Veos.Common.Libraries.VeosCore;
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Common.Libraries.BuilderCore.VariableDescription
{
    /// <summary>
    /// Describes a variable to be measured, calibrated, and/or streamed. In contrast to the VeosLibrary.VeosApi.VariableDescription class, this class describes a variable for an AUTERA model. In the meta model for model design the following
    /// classes are described, where the implementation of the interfaces could be used with configurators:<br/>
    /// <see cref="IVariableDescription"/> <see cref="IVariableDescriptorHierarchy"/> <see cref="IVariableDescriptorGroup"/> <see cref="IVariableDescriptor"/> <see cref="IRestriction"/>
    /// </summary>
    public class VariableDescription : VariableDescriptorHierarchyBase, IVariableDescription
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VariableDescription"/>.
        /// </summary>
        /// <param name="targetPlatform">Target platform used for code generation.</param>
        public VariableDescription(ITargetPlatform targetPlatform)
            : base(null)
        {
            // targetPlatform must not be null: its PlatformSpecification is read right away below.
            this.targetPlatform = targetPlatform;
            // for code generation we need to know the byte order
            byteOrder = ByteOrder.BO_Unknown;
            // An unspecified platform leaves the byte order unknown; otherwise all base types of
            // the desired target platform must agree on one order.
            if(this.targetPlatform.PlatformSpecification != PlatformType.CP_UNSPECIFIED)
                DetermineByteOrderFromPlatform();
        }

        // No need to do validation of parameters for properties, as we are only working on the target data and not the user input...

        /// <summary>
        /// Target platform used for code generation.
        /// </summary>
        public ITargetPlatform TargetPlatform
        {
            get { return targetPlatform; }
        }

        /// <summary>
        /// Gets the byte order used on the target by all variables in the description.
        /// </summary>
        public ByteOrder ByteOrder
        {
            get { return byteOrder; }
        }

        /// <summary>
        /// The first known byte order among the base types fixes the result, and unknown entries
        /// never conflict. Example: orders A, unknown, A give A, while A then B throws. No base
        /// types, or only unknown ones, leave the order unknown.
        /// </summary>
        private void DetermineByteOrderFromPlatform()
        {
            // A missing desired platform is not an error; the order simply stays unknown.
            var desiredTargetPlatform = targetPlatform.DesiredTargetPlatform;
            if (desiredTargetPlatform == null)
            {
                byteOrder = ByteOrder.BO_Unknown;
                return;
            }
            var onlyOrder = ByteOrder.BO_Unknown;
            foreach (var targetBaseType in desiredTargetPlatform.TargetBaseTypes)
            {
                if (onlyOrder == ByteOrder.BO_Unknown)
                    onlyOrder = targetBaseType.Value.ByteOrder;
                else
                {
                    if (targetBaseType.Value.ByteOrder != ByteOrder.BO_Unknown)
                    {
                        if (onlyOrder != targetBaseType.Value.ByteOrder)
                            throw new InvalidOperationException("Target simulation module does not define a unique byte order.");
                    }
                }
            }
            byteOrder = onlyOrder;
        }

        private readonly ITargetPlatform targetPlatform;
        private ByteOrder byteOrder;
    }
}
