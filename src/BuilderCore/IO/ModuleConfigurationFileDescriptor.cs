using System.Collections.Generic;
using torneTec.Veos.Common.Libraries.BuilderCore.Collections;
using torneTec.Veos.Common.Libraries.BuilderTypes.Collections;
using torneTec.Veos.Common.Libraries.BuilderTypes.IO;

namespace torneTec.Veos.Common.Libraries.BuilderCore.IO
{
    /// <summary>
    /// Describes a XML source file (of <see cref="ModuleConfigurations"/>) in terms of RTOS generation.
    /// </summary>
    /// <seealso cref="torneTec.Veos.Common.Libraries.BuilderCore.IO.FileDescriptorBase" />
    /// <seealso cref="IModuleConfigurationFileDescriptor" />
    public class ModuleConfigurationFileDescriptor : FileDescriptorBase, IModuleConfigurationFileDescriptor
    {
        /// <summary>
        /// Collection of def refs and param definitions (file names).
        /// </summary>
        private readonly LookupTable<string, string> definitionReferenceAssociations;

        /// <summary>
        /// Gets a lookup table containing contained parameter definitions and their accociated definition references
        /// </summary>
        /// <value>
        /// The definition reference parameter definitions.
        /// </value>
        public ILookupTable<string, string> DefinitionReferenceParameterDefinitions
        {
            // This returns the live table, not a copy. Keys are definition references and values
            // are parameter definition file names.
            get { return this.definitionReferenceAssociations; }
        }

        /// <summary>
        /// Gets a list of all definition references 
        /// which are associated with the contained parameter definitions
        /// </summary>
        /// <value>
        /// The definition reference parameter definitions.
        /// </value>
        public IEnumerable<string> ContainedDefinitionReferences
        {
            // Keys returns a new array on every read, so repeated enumeration copies each time.
            get { return this.definitionReferenceAssociations.Keys; }
        }

        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleConfigurationFileDescriptor" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="path">The path.</param>
        /// <param name="moduleConfigurationAssociations">The materialized module configuration dependencies.</param>
        public ModuleConfigurationFileDescriptor(string name, string path, IDictionary<string, string> moduleConfigurationAssociations = null)
            : base(name, path)
        {
            // A null argument gives an empty table, so ContainedDefinitionReferences is never
            // null.
            if (moduleConfigurationAssociations == null)
            {
                this.definitionReferenceAssociations = new LookupTable<string, string>();
            }
            else
            {
                // The table copies the dictionary, so later changes to the caller's dictionary are
                // not seen. Keys compare case-sensitively whatever comparer the argument used.
                this.definitionReferenceAssociations = new LookupTable<string, string>(moduleConfigurationAssociations);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleConfigurationFileDescriptor" /> class.
        /// </summary>
        /// <param name="fullPath">The full path.</param>
        /// <param name="moduleConfigurationAssociations">The materialized module configuration dependencies.</param>
        public ModuleConfigurationFileDescriptor(string fullPath, IDictionary<string, string> moduleConfigurationAssociations = null)
            : base(fullPath)
        {
            // This uses the same null handling as the name/path constructor.
            if (moduleConfigurationAssociations == null)
            {
                this.definitionReferenceAssociations = new LookupTable<string, string>();
            }
            else
            {
                // The dictionary is copied with the default comparer, as in the other constructor.
                this.definitionReferenceAssociations = new LookupTable<string, string>(moduleConfigurationAssociations);
            }
        }
        #endregion

    }
}
