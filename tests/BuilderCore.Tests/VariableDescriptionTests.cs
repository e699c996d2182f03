using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Veos.Common.Libraries.BuilderCore.CodeGeneration;
using torneTec.Veos.Common.Libraries.BuilderCore.Collections;
using torneTec.Veos.Common.Libraries.BuilderCore.VariableDescription;
using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;
using torneTec.Veos.Common.Libraries.VeosCore;
using Xunit;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Tests
{
    public class VariableDescriptionTests
    {
        [Fact]
        public void LookupTableGivesTheDefaultValueForAMissingKey()
        {
            var fromDictionary = new LookupTable<string, int>(new Dictionary<string, int> { { "one", 1 }, { "two", 2 } });
            var fromPairs = new LookupTable<string, string>(new[] { new KeyValuePair<string, string>("key", "value") });
            // Words are grouped by their first letter, so there are two groups: 'a' holds apple
            // and avocado, 'b' holds banana.
            var fromGroupings = new LookupTable<char, string>(new[] { "apple", "avocado", "banana" }.GroupBy(word => word[0]));

            Assert.Equal(2, fromDictionary["two"]);
            // A missing key yields the value type's default, 0 for int and null for string,
            // instead of throwing.
            Assert.Equal(0, fromDictionary["three"]);
            Assert.Equal(new[] { "one", "two" }, fromDictionary.Keys);
            Assert.Null(fromPairs["missing"]);
            Assert.Equal(new[] { new KeyValuePair<string, string>("key", "value") }, fromPairs);
            Assert.Equal(2, fromGroupings.Count);
            // Each grouping becomes one entry whose value is its first element, so 'a' maps to
            // "apple".
            Assert.Equal("apple", fromGroupings['a']);
            // A null source produces an empty table instead of an exception.
            Assert.Empty(new LookupTable<string, string>((IEnumerable<KeyValuePair<string, string>>)null));
        }

        [Fact]
        public void VariableDescriptionHasThePlatformsOneByteOrder()
        {
            // Unknown entries are ignored, so the two BigEndian types decide the description's
            // byte order.
            Assert.Equal(ByteOrder.BO_BigEndian, new VariableDescription.VariableDescription(PlatformWith(ByteOrder.BO_Unknown, ByteOrder.BO_BigEndian, ByteOrder.BO_Unknown, ByteOrder.BO_BigEndian)).ByteOrder);
            Assert.Equal(ByteOrder.BO_Unknown, new VariableDescription.VariableDescription(new NeutralTargetPlatform()).ByteOrder);
            // A platform with no configuration has no base types and gives Unknown, the same
            // result as the neutral platform.
            Assert.Equal(ByteOrder.BO_Unknown, new VariableDescription.VariableDescription(new TargetPlatform(null)).ByteOrder);
            // One LittleEndian and one BigEndian base type leave no single byte order, so
            // construction fails.
            Assert.Throws<InvalidOperationException>(() => new VariableDescription.VariableDescription(PlatformWith(ByteOrder.BO_LittleEndian, ByteOrder.BO_BigEndian)));
        }

        [Fact]
        public void VariablesAndGroupsFormAHierarchyWithCaseInsensitiveNames()
        {
            var description = new VariableDescription.VariableDescription(new NeutralTargetPlatform());
            var group = new VariableDescriptorGroup(null, "Engine_1");
            var subGroup = new VariableDescriptorGroup(null, "_sensors");
            var speed = new Variable("Speed");
            description.AddVariableDescriptorGroup(group);
            group.AddVariableDescriptorGroup(subGroup);
            group.AddVariableDescriptor(speed);
            // "SPEED" differs from "Speed" only in case, so it is not added and the group keeps
            // one variable.
            group.AddVariableDescriptor(new Variable("SPEED"));
            description.AddVariableDescriptor(new Variable("rpm"));
            description.AddVariableDescriptorGroup(new VariableDescriptorGroup(null, "ENGINE_1"));

            Assert.Equal(new[] { speed }, group.Variables);
            Assert.Equal(new IVariableDescriptorGroup[] { group }, description.Groups);
            // Passing true searches nested groups, and names match regardless of case.
            Assert.True(description.ContainsVariableDescriptor(new Variable("speed"), true));
            // Without the flag only direct children are searched, and speed sits inside group.
            Assert.False(description.ContainsVariableDescriptor(speed));
            Assert.True(description.ContainsVariableDescriptorGroup(subGroup, true));
            Assert.False(description.ContainsVariableDescriptorGroup(subGroup));

            group.RemoveVariableDescriptor(speed);
            description.RemoveVariableDescriptorGroup(group);
            Assert.Empty(group.Variables);
            Assert.Empty(description.Groups);

            // group already contains subGroup, so nesting group under subGroup would form a cycle
            // and is refused.
            Assert.Throws<ArgumentException>(() => subGroup.AddVariableDescriptorGroup(group));
            // A name may not start with a digit; "_sensors" shows that a leading underscore is
            // allowed.
            Assert.Throws<ArgumentException>(() => new VariableDescriptorGroup(null, "1st"));
            Assert.Throws<ArgumentException>(() => group.ReadableName = "no spaces");
            Assert.Throws<ArgumentException>(() => group.ReadableName = null);
        }

        [Fact]
        public void IdentityScalingIsTheIdentityCompuMethod()
        {
            Assert.Same(IdentityScaling.Instance, IdentityScaling.Instance);
            Assert.Equal("__Identity", IdentityScaling.Instance.Name);
            string compuMethod = IdentityScaling.Instance.ToAsapMcd2McRawString();
            Assert.Contains("/begin COMPU_METHOD", compuMethod);
            Assert.Contains("__Identity", compuMethod);
            Assert.Contains("RAT_FUNC", compuMethod);
            // RAT_FUNC computes (a·x² + b·x + c) / (d·x² + e·x + f); with b = 1, f = 1 and the
            // rest 0 this reduces to x.
            Assert.Contains("COEFFS 0 1 0 0 0 1", compuMethod);
            // The shared instance's name is fixed, so setting it throws.
            Assert.Throws<InvalidOperationException>(() => IdentityScaling.Instance.Name = "Other");
        }

        /// <summary>
        /// Keys are numbered "type0", "type1", …, so the same byte order may be listed more than
        /// once without a duplicate key.
        /// </summary>
        private static TargetPlatform PlatformWith(params ByteOrder[] byteOrders)
        {
            return new TargetPlatform(new TsmConfiguration
            {
                TargetBaseTypes = byteOrders.Select((order, index) => new KeyValuePair<string, ITargetBaseType>("type" + index, new BaseType(order)))
                                            .ToDictionary(pair => pair.Key, pair => pair.Value)
            });
        }

        private sealed class BaseType : ITargetBaseType
        {
            public BaseType(ByteOrder byteOrder)
            {
                this.ByteOrder = byteOrder;
            }

            public ByteOrder ByteOrder { get; private set; }
        }

        /// <summary>
        /// A variable as the caller hands it in.
        /// </summary>
        private sealed class Variable : IVariableDescriptor
        {
            public Variable(string readableName)
            {
                this.ReadableName = readableName;
            }

            public string ReadableName { get; private set; }
        }
    }
}
