using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Resources;
using Xunit;

namespace FlyingBalloon.Tests {
	// WPF doesn't load on Linux: the built FlyingBalloon.exe is read as a file.
	public class BuiltProgramTests {
		static readonly string OutputFolder = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "src", "bin",
			new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name, "net48");

		static readonly byte[] Exe = File.ReadAllBytes(Path.Combine(OutputFolder, "FlyingBalloon.exe"));

		static HashSet<string> WpfResourceKeys() {
			using (PEReader pe = new PEReader(new MemoryStream(Exe))) {
				MetadataReader md = pe.GetMetadataReader();
				ManifestResource res = md.ManifestResources.Select(md.GetManifestResource).Single(r => md.GetString(r.Name) == "FlyingBalloon.g.resources");
				PEMemoryBlock block = pe.GetSectionData(pe.PEHeaders.CorHeader!.ResourcesDirectory.RelativeVirtualAddress);
				BlobReader reader = block.GetReader((int)res.Offset, block.Length - (int)res.Offset);
				byte[] data = reader.ReadBytes(reader.ReadInt32());
				using (ResourceReader resources = new ResourceReader(new MemoryStream(data)))
					return resources.Cast<System.Collections.DictionaryEntry>().Select(entry => (string)entry.Key).ToHashSet();
			}
		}

		[Fact]
		public void StartOpensThePlayWindow() {
			using (PEReader pe = new PEReader(new MemoryStream(Exe))) {
				MetadataReader md = pe.GetMetadataReader();
				MethodDefinition main = md.GetMethodDefinition(MetadataTokens.MethodDefinitionHandle(pe.PEHeaders.CorHeader!.EntryPointTokenOrRelativeVirtualAddress));
				TypeDefinition app = md.GetTypeDefinition(main.GetDeclaringType());
				Assert.Equal("FlyingBalloon.App.Main", md.GetString(app.Namespace) + "." + md.GetString(app.Name) + "." + md.GetString(main.Name));
				List<string> strings = new List<string>();
				for (UserStringHandle s = MetadataTokens.UserStringHandle(1); !s.IsNil; s = md.GetNextHandle(s))
					strings.Add(md.GetUserString(s));
				Assert.Contains("PlayWindowHotAirBalloon.xaml", strings);
			}
			Assert.Contains("playwindowhotairballoon.baml", WpfResourceKeys());
		}

		[Fact]
		public void EveryImageAndSoundThatTheWindowNamesIsBuilt() {
			List<string> images = new List<string> { "background/back.png" };
			for (int i = 1; i <= 15; i++)
				images.Add(string.Format("resoure_hotairballoon01/{0:D3}.png", i));
			for (int i = 1; i <= 10; i++)
				images.Add(string.Format("resoure_hotairballoon01/l{0:D3}.png", i));
			Assert.Empty(images.Except(WpfResourceKeys()));

			string[] sounds = { "Start_Sound.wav", "Stop_Sound.wav", "Restart_Sound.wav" };
			Assert.All(sounds, sound => Assert.True(File.Exists(Path.Combine(OutputFolder, "Resoure_wav", sound)), sound));
		}
	}
}
