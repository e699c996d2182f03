/*
 * Checks how code files, module configuration files and variable description files are classified,
 * named, validated and looked up. The first and last tests write real files into a temporary
 * folder so that validity can be compared between files that exist and files that don't, and they
 * delete that folder in a finally block. The second test builds its own target platform to show
 * that classification follows the collection's platform. The third builds module configurations
 * from mappings of definition reference to parameter definition path and queries them both ways.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.Veos.Common.Libraries.BuilderCore.IO;
using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
using torneTec.Veos.Common.Libraries.BuilderTypes.IO;
using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;
using Xunit;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Tests
{
    public class FileDescriptorTests
    {
        [Fact]
        public void CodeFilesAreGroupedByTheirDefaultExtensions()
        {
            // Only main.c and notes.txt are created here; main.h and every other listed name never
            // exist on disk, which is what the IsValid assertions below depend on.
            string folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "main.c"), string.Empty);
            File.WriteAllText(Path.Combine(folder, "notes.txt"), string.Empty);
            try
            {
                // The collection takes the default platform target from the shared
                // BuilderCore.Default preferences, so the groupings expected below are those of
                // that platform.
                var files = new CodeFileCollection(BuilderCore.Default.Preferences.DefaultPlatformTarget);
                // Order matters: ElementAt below indexes into this list, so index 0 is main.c,
                // index 1 is main.h and index 9 is notes.txt. The list mixes letter case
                // (Start.ASM) and includes a name without an extension.
                foreach (string name in new[] { "main.c", "main.h", "Start.ASM", "a.obj", "b.o", "c.o64", "d.lib", "e.a", "f.cpp", "notes.txt", "noextension" })
                {
                    // The two-argument form takes a file name and its folder separately; the
                    // second test uses the single full-path form instead.
                    files.Add(new CodeFileDescriptor(name, folder));
                }

                // Each group is expected to keep insertion order, and Start.ASM shows that
                // extensions are matched regardless of case.
                Assert.Equal(new[] { "main.c" }, files.CSourceFiles.Select(file => file.Name));
                Assert.Equal(new[] { "main.h" }, files.CHeaderFiles.Select(file => file.Name));
                Assert.Equal(new[] { "Start.ASM" }, files.AssemblerFiles.Select(file => file.Name));
                Assert.Equal(new[] { "a.obj", "b.o", "c.o64" }, files.ObjectFiles.Select(file => file.Name));
                Assert.Equal(new[] { "d.lib", "e.a" }, files.LibraryFiles.Select(file => file.Name));
                // On this platform f.cpp is expected to be Unknown, unlike the second test, where
                // a platform with C++ build support makes .cpp a C source.
                Assert.Equal(new[] { "f.cpp", "notes.txt", "noextension" }, files.FilterByType(CodeFileFormat.Unknown).Select(file => file.Name));
                // Eleven descriptors share one folder, yet it is expected only once, so include
                // directories are de-duplicated.
                Assert.Equal(new[] { folder }, files.IncludeDirectories);
                // The cast reaches the by-name indexer declared on IFileCollection. "MAIN.H" is
                // expected to find main.h, so lookup by name ignores case.
                Assert.Equal(Path.Combine(folder, "main.h"), ((IFileCollection<ICodeFileDescriptor>)files)["MAIN.H"].FullPath);
                // A name that is not in the collection is expected to give null rather than throw.
                Assert.Null(((IFileCollection<ICodeFileDescriptor>)files)["missing.c"]);

                // main.c exists and has a known format. main.h has a known format but was never
                // written. notes.txt exists but is Unknown. Only the first is expected valid, so
                // validity is expected to need both existence and a known format.
                Assert.True(files.First().IsValid);
                Assert.False(files.ElementAt(1).IsValid);
                Assert.False(files.ElementAt(9).IsValid);
                // A collection cannot be built without a target platform.
                Assert.Throws<ArgumentNullException>(() => new CodeFileCollection(null));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CodeFilesAreClassifiedByTheCollectionsTargetPlatform()
        {
            // The platform adds its own object (.o32) and library (.l32) extensions and allows C++
            // sources. It does not touch disk, so no file here exists.
            var files = new CodeFileCollection(new TargetPlatform(new TsmConfiguration { ObjFileExtension = ".o32", LibFileExtension = ".l32", CPlusPlusSourceFileBuildSupported = true }));
            // Full paths are given; the descriptor is expected to split them, so Name is just
            // "a.c".
            foreach (string path in new[] { "/src/a.c", "/src/b.h", "/src/c.cpp", "/inc/d.hpp", "/lib/e.a", "/lib/f.l32", "/obj/g.o32", "/obj/h.obj", "/asm/i.asm" })
            {
                files.Add(new CodeFileDescriptor(path));
            }

            // With C++ build support, .cpp is expected to count as a C source and .hpp as a C
            // header.
            Assert.Equal(new[] { "a.c", "c.cpp" }, files.CSourceFiles.Select(file => file.Name));
            Assert.Equal(new[] { "b.h", "d.hpp" }, files.CHeaderFiles.Select(file => file.Name));
            // e.a and h.obj are still classified even though the platform names .l32 and .o32. The
            // common extensions are therefore expected alongside the platform's own ones.
            Assert.Equal(new[] { "e.a", "f.l32" }, files.LibraryFiles.Select(file => file.Name));
            Assert.Equal(new[] { "g.o32", "h.obj" }, files.ObjectFiles.Select(file => file.Name));
            Assert.Equal(new[] { "i.asm" }, files.AssemblerFiles.Select(file => file.Name));
            // /lib, /obj and /asm are expected to be absent, and /src once although a.c, b.h and
            // c.cpp all live there.
            Assert.Equal(new[] { "/src", "/inc" }, files.IncludeDirectories);
        }

        [Fact]
        public void ModuleConfigurationFilesAreFoundByDefinitionReferenceAndParameterDefinition()
        {
            // Each mapping pairs a definition reference with the path of its parameter definition
            // file. The same reference appears in both descriptors, pointing to different files.
            var first = new ModuleConfigurationFileDescriptor("/config/first.arxml", new Dictionary<string, string> { { "/Can/CanGeneral", "defs/CanParams.xml" } });
            var second = new ModuleConfigurationFileDescriptor("second.arxml", "/config", new Dictionary<string, string> { { "/Com/ComConfig", "ComParams.xml" }, { "/Can/CanGeneral", "other/Can.xml" } });
            // The collection initializer calls Add for each descriptor; empty.arxml has no
            // mappings and must not match any query.
            var configurations = new ModuleConfigurations { first, second, new ModuleConfigurationFileDescriptor("/config/empty.arxml") };

            // Both descriptors that map /Can/CanGeneral are expected, in the order they were
            // added.
            Assert.Equal(new IModuleConfigurationFileDescriptor[] { first, second }, configurations.GetModuleConfigurationFilesForDefinitionReference("/Can/CanGeneral"));
            Assert.Equal(new[] { second }, configurations.GetModuleConfigurationFilesForDefinitionReference("/Com/ComConfig"));
            // The parameter definition is matched on file name alone, ignoring folder and case.
            // "/elsewhere/CANPARAMS.XML" matches first's "defs/CanParams.xml", but not second's
            // "other/Can.xml", whose file name differs.
            Assert.Equal(new[] { first }, configurations.GetModuleConfigurationFilesForParameterDefinition("/elsewhere/CANPARAMS.XML"));
            // No match gives an empty sequence, not null.
            Assert.Empty(configurations.GetModuleConfigurationFilesForParameterDefinition("Unknown.xml"));
        }

        [Fact]
        public void VariableDescriptionFilesAreTypedByExtension()
        {
            // The type is expected to come from the extension, ignoring case (.TRC). A .elf file
            // and a name without an extension both stay Unknown, even though an Elf type exists.
            var expected = new Dictionary<string, VariableDescriptionType>
            {
                { "ecu.a2l", VariableDescriptionType.Asap2 }, { "ecu.TRC", VariableDescriptionType.Tracefile },
                { "ecu.trz", VariableDescriptionType.CompiledTraceFile }, { "ecu.map", VariableDescriptionType.CompilerMapFile },
                { "ecu.sdf", VariableDescriptionType.SystemDescription }, { "ecu.elf", VariableDescriptionType.Unknown },
                { "ecu", VariableDescriptionType.Unknown }
            };
            foreach (KeyValuePair<string, VariableDescriptionType> file in expected)
            {
                Assert.Equal(file.Value, new VariableDescriptionFileDescriptor("/model/" + file.Key).VariableFilesType);
            }

            // Built from a type, a base name and a folder, the descriptor is expected to append
            // that type's extension. Elf, on the next line, appends none.
            Assert.Equal("ecu.trz", new VariableDescriptionFileDescriptor(VariableDescriptionType.CompiledTraceFile, "ecu", "/model").Name);
            Assert.Equal("ecu", new VariableDescriptionFileDescriptor(VariableDescriptionType.Elf, "ecu", "/model").Name);

            // Only ecu.a2l and ecu.txt are written; ecu.map is never created.
            string folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "ecu.a2l"), string.Empty);
            File.WriteAllText(Path.Combine(folder, "ecu.txt"), string.Empty);
            try
            {
                // ecu.a2l exists and has a known type, so it is expected to be valid.
                Assert.True(new VariableDescriptionFileDescriptor(VariableDescriptionType.Asap2, "ecu", folder).IsValid);
                // ecu.txt exists but its type is Unknown, so it is expected to be invalid.
                Assert.False(new VariableDescriptionFileDescriptor("ecu.txt", folder).IsValid);
                // ecu.map has a known type but is missing from disk, so it is expected to be
                // invalid.
                Assert.False(new VariableDescriptionFileDescriptor(Path.Combine(folder, "ecu.map")).IsValid);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
