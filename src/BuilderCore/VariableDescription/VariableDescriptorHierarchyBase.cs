using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;

namespace torneTec.Veos.Common.Libraries.BuilderCore.VariableDescription
{
    /// <summary>
    /// Basic mechanism to organize variable descriptors (<see cref="IVariableDescriptor"/>) and variable descriptor groups
    /// (<see cref="IVariableDescriptorGroup"/>) in a hierarchical order.
    /// </summary>
    public abstract class VariableDescriptorHierarchyBase : IVariableDescriptorHierarchy, IEqualityComparer<IVariableDescriptor>, IEqualityComparer<IVariableDescriptorGroup>
    {
        /// <summary>
        /// Container that holds variable descriptors regardless of the group they are contained in.
        /// </summary>
        /// <seealso cref="IVariableDescriptor"/>
        private readonly List<IVariableDescriptor> variables;

        /// <summary>
        /// Container that holds variable descriptor groups.
        /// </summary>
        /// <seealso cref="IVariableDescriptorGroup"/>
        private readonly List<IVariableDescriptorGroup> childGroups;

        /// <summary>
        /// All variable descriptors in the hierarchy, unique by name (<see cref="IVariableDescriptor.ReadableName"/>.
        /// </summary>
        /// <seealso cref="IVariableDescriptor"/>
        public IVariableDescriptor[] Variables
        {
            // Returns a copy, so callers cannot add or remove entries past the duplicate checks.
            get { return variables.ToArray(); }
        }

        /// <summary>
        /// All variable descriptor groups in the current hierarchy level, unique by name (<see cref="IVariableDescriptorGroup.ReadableName"/>).
        /// </summary>
        /// <seealso cref="IVariableDescriptorGroup"/>
        public IVariableDescriptorGroup[] Groups
        {
            get { return childGroups.ToArray(); }
        }

        /// <summary>
        /// Gets the owning instance that also implements <see cref="IVariableDescriptorHierarchy"/>.
        /// </summary>
        protected IVariableDescriptorHierarchy Owner { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="VariableDescriptorHierarchyBase"/>.
        /// </summary>
        /// <param name="owner">The owning instance that also implements <see cref="IVariableDescriptorHierarchy"/>.</param>
        protected VariableDescriptorHierarchyBase(IVariableDescriptorHierarchy owner)
        {
            variables = new List<IVariableDescriptor>();
            childGroups = new List<IVariableDescriptorGroup>();
            // A null owner marks the root of the hierarchy, as VariableDescription passes.
            Owner = owner;
        }

        /// <summary>
        /// Adds a variable descriptor to the variable descriptor hierarchy.
        /// </summary>
        /// <param name="variableDescriptor">Variable descriptor to be added to the hierarchy.</param>
        public void AddVariableDescriptor(IVariableDescriptor variableDescriptor)
        {
            // Duplicates are judged by name across this level and its direct child groups, and are
            // dropped silently rather than reported.
            if (ContainsVariableDescriptor(variableDescriptor, true))
                return;

            variables.Add(variableDescriptor);
        }

        /// <summary>
        /// Adds a variable descriptor group to the variable descriptor hierarchy on the first level of group children.
        /// </summary>
        /// <param name="variableDescriptorGroup">Variable descriptor group to be added to the hierarchy.</param>
        /// <exception cref="System.ArgumentException">The parameter <paramref name="variableDescriptorGroup"/> cannot be
        /// added to a child variable descriptor group.</exception>
        public void AddVariableDescriptorGroup(IVariableDescriptorGroup variableDescriptorGroup)
        {
            // Walks the owner chain upward: adding this instance's owner or any ancestor as a
            // child would make a cycle.
            if (IsOwner(variableDescriptorGroup))
                throw new ArgumentException("Group cannot be added to a child group.");

            // Because a hierarchy counts as containing itself, adding an instance to itself is
            // ignored here.
            if (ContainsVariableDescriptorGroup(variableDescriptorGroup, true))
                return;

            childGroups.Add(variableDescriptorGroup);
            // Only the concrete VariableDescriptorGroup is re-parented; other implementations keep
            // the owner they already report.
            if (variableDescriptorGroup is VariableDescriptorGroup)
                ((VariableDescriptorGroup)variableDescriptorGroup).Owner = this;
        }

        /// <summary>
        /// Determines whether <paramref name="variableDescriptor"/> is contained by the variable descriptor hierarchy.
        /// </summary>
        /// <param name="variableDescriptor">Variable descriptor to be searched in the
        /// variable descriptor hierarchy.</param>
        /// <param name="recursive">True to also search within the child variable descriptor groups.</param>
        /// <returns>True if the variable descriptor hierarchy contains the variable descriptor
        /// <paramref name="variableDescriptor"/>, false otherwise.</returns>
        /// <remarks>True to search within child groups has to be passed if and only if this instance is the
        /// owner of these groups, i.e. the groups were not added <see cref="AddVariableDescriptorGroup"/>.</remarks>
        public bool ContainsVariableDescriptor(IVariableDescriptor variableDescriptor, bool recursive = false)
        {
            // Matching uses the name comparison of this class, not reference identity.
            var contains = variables.Contains(variableDescriptor, this);
            if (!contains)
            {
                // Child groups are asked with the default non-recursive flag, so the search
                // reaches only one level below this one.
                if (recursive)
                    contains = childGroups.Any(childGroup => childGroup.ContainsVariableDescriptor(variableDescriptor));
            }

            return contains;
        }

        /// <summary>
        /// Determines whether <paramref name="variableDescriptorGroup"/> is contained by the variable descriptor
        /// hierarchy or any of its children.
        /// </summary>
        /// <param name="variableDescriptorGroup">Variable descriptor group to be searched in the
        /// variable descriptor hierarchy.</param>
        /// <param name="recursive">True to also search within the child variable descriptor groups.</param>
        /// <returns>True if the variable descriptor hierarchy contains the variable descriptor group
        /// <paramref name="variableDescriptorGroup"/>, false otherwise.</returns>
        /// <remarks>True to search within child groups has to be passed if and only if this instance is the
        /// owner of these groups, i.e. the groups were not added <see cref="AddVariableDescriptorGroup"/>.</remarks>
        public bool ContainsVariableDescriptorGroup(IVariableDescriptorGroup variableDescriptorGroup, bool recursive = false)
        {
            // The name comparison makes a different group with the same name, ignoring case, count
            // as contained.
            var contains = ReferenceEquals(this, variableDescriptorGroup) || childGroups.Contains(variableDescriptorGroup, this);
            if (!contains)
            {
                // As with variables, only direct child groups are searched, not their descendants.
                if (recursive)
                    contains = childGroups.Any(childGroup => childGroup.ContainsVariableDescriptorGroup(variableDescriptorGroup));
            }

            return contains;
        }

        /// <summary>
        /// Removes a variable descriptor from the variable descriptor group hierarchy.
        /// </summary>
        /// <param name="variableDescriptor">Variable descriptor to be removed from the
        /// variable descriptor group hierarchy.</param>
        public void RemoveVariableDescriptor(IVariableDescriptor variableDescriptor)
        {
            // List.Remove uses the descriptor's own Equals, not the name comparison, and touches
            // only this level; nothing happens if it is absent.
            variables.Remove(variableDescriptor);
        }

        /// <summary>
        /// Removes a variable descriptor group from the variable descriptor group hierarchy.
        /// </summary>
        /// <param name="variableDescriptorGroup">Variable descriptor group to be removed from the
        /// variable descriptor group hierarchy.</param>
        public void RemoveVariableDescriptorGroup(IVariableDescriptorGroup variableDescriptorGroup)
        {
            // Removes from this level only; the removed group's Owner is left unchanged.
            childGroups.Remove(variableDescriptorGroup);
        }

        /// <summary>
        /// Compares two variable descriptors for equality.
        /// </summary>
        /// <param name="x">First variable descriptor in the comparison.</param>
        /// <param name="y">Second variable descriptor in the comparison.</param>
        /// <returns>True if both variable descriptors are not null and the readable names are equal,
        /// false otherwise.</returns>
        public bool Equals(IVariableDescriptor x, IVariableDescriptor y)
        {
            // Two nulls are equal; a null never equals a non-null descriptor.
            if (x == null && y == null)
                return true;

            // Names compare case-insensitively with invariant culture, so "Speed" and "SPEED" are
            // the same variable.
            if (x != null && y != null && ((string.Equals(x.ReadableName, y.ReadableName, StringComparison.InvariantCultureIgnoreCase))))
                return true;

            return false;
        }

        /// <summary>
        /// Gets the hash code for a variable descriptor.
        /// </summary>
        /// <param name="obj">Variable descriptor for which the hash code should be calculated.</param>
        /// <returns>Hash code for a variable descriptor.</returns>
        public int GetHashCode(IVariableDescriptor obj)
        {
            // The hash is taken from the descriptor object itself, not from its name.
            return obj != null ? obj.GetHashCode() : 0;
        }

        /// <summary>
        /// Compares two variable descriptor groups for equality.
        /// </summary>
        /// <param name="x">First variable descriptor in the comparison.</param>
        /// <param name="y">Second variable descriptor in the comparison.</param>
        /// <returns>True if both variable descriptors are not null and the readable names are equal,
        /// false otherwise.</returns>
        public bool Equals(IVariableDescriptorGroup x, IVariableDescriptorGroup y)
        {
            if (x == null && y == null)
                return true;

            // Same case-insensitive invariant-culture rule as for descriptors.
            if (x != null && y != null && ((string.Equals(x.ReadableName, y.ReadableName, StringComparison.InvariantCultureIgnoreCase))))
                return true;

            return false;
        }

        /// <summary>
        /// Gets the hash code for a variable descriptor group.
        /// </summary>
        /// <param name="obj">Variable descriptor group for which the hash code should be calculated.</param>
        /// <returns>Hash code for a variable descriptor group.</returns>
        public int GetHashCode(IVariableDescriptorGroup obj)
        {
            // As for descriptors, the hash comes from the object, not its name.
            return obj != null ? obj.GetHashCode() : 0;
        }

        private bool IsOwner(IVariableDescriptorHierarchy possibleOwner)
        {
            // Owner can be null at the root; the recursion stops there or at an owner that is not
            // a VariableDescriptorHierarchyBase.
            if (ReferenceEquals(Owner, possibleOwner))
                return true;

            return (Owner is VariableDescriptorHierarchyBase) && ((VariableDescriptorHierarchyBase)Owner).IsOwner(possibleOwner);
        }

    }
}
