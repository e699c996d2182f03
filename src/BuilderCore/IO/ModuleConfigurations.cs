using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using torneTec.Veos.Common.Libraries.BuilderTypes.IO;

namespace torneTec.Veos.Common.Libraries.BuilderCore.IO
{
    /// <summary>
    /// Data Structure for <see cref="IModuleConfigurationFileDescriptor"/>, based on <see cref="FileCollection{TFileDescriptor}"/>, <see cref="List{T}"/> respectively.
    /// </summary>
    /// <seealso cref="IFileCollection{TFileDescriptor}" />
    /// <seealso cref="IModuleConfigurations" />
    public class ModuleConfigurations : FileCollection<IModuleConfigurationFileDescriptor>, IModuleConfigurations
    {
        /// <summary>
        /// Gets the module configuration files for the given definition reference.
        /// </summary>
        /// <param name="definitionReference">The definition reference.</param>
        /// <returns>The module configuration files containing the definition reference.</returns>
        public IEnumerable<IModuleConfigurationFileDescriptor> GetModuleConfigurationFilesForDefinitionReference(string definitionReference)
        {
            // The query is deferred, so it reflects the collection when enumerated. Changing the
            // list during enumeration throws InvalidOperationException. References match
            // case-sensitively.
            return this.Where(item => item.ContainedDefinitionReferences.Contains(definitionReference));
        }

        /// <summary>
        /// Gets the module configuration files for parameter definition.
        /// </summary>
        /// <param name="parameterDefinitionFileName">Name of the parameter definition file.</param>
        /// <returns>The module configuration files associated with the parameter definition file.</returns>
        public IEnumerable<IModuleConfigurationFileDescriptor> GetModuleConfigurationFilesForParameterDefinition(string parameterDefinitionFileName)
        {
            // Because of yield, this runs lazily, and errors such as an invalid or null file name
            // surface only on enumeration. Only the file name part is compared later, so the
            // directories are ignored.
            var paramDefFile = new FileInfo(parameterDefinitionFileName);

            foreach (var moduleConfigurationFileDescriptor in this)
            {
                foreach (var containedDefinitionReference in moduleConfigurationFileDescriptor.ContainedDefinitionReferences)
                {
                    // The key comes from the same table, so it is present; a null value would make
                    // FileInfo throw.
                    var fileName = moduleConfigurationFileDescriptor.DefinitionReferenceParameterDefinitions[containedDefinitionReference];
                    var fileInfo = new FileInfo(fileName);
                    // "defs/Os.xml" matches "other/os.XML", since only names are compared and case
                    // is ignored.
                    if (string.Equals(fileInfo.Name, paramDefFile.Name, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        yield return moduleConfigurationFileDescriptor;
                        // Break makes sure each descriptor is yielded at most once, even when
                        // several of its references point to the same file.
                        break; //there might be multiple occurences that match the param def - but we are done here with this one.
                    }
                }
            }
        }
    }
}
