/*
 * Tests the project store. Items are written with StoreWriter into a container and committed, then
 * read back with StoreReader from a new ProjectStore on the same files. The tests cover project
 * and user files with user overrides, the default XML document, images, icons and wave clips,
 * password-protected settings, commit versus discard, and the rule that the project scope cannot
 * be saved while a user file is open. Each test works in its own temporary folder, which Dispose
 * deletes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using ZENVAREL.Persistence;

namespace ZENVAREL.Tests
{
	public class PersistenceTests : IDisposable
	{
		private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "zvtest-" + Guid.NewGuid().ToString("N"));

		public PersistenceTests()
		{
			Directory.CreateDirectory(m_strFolder);
		}

		public void Dispose()
		{
			Directory.Delete(m_strFolder, true);
		}

		private string FilePath(string strName) => Path.Combine(m_strFolder, strName);

		/// <summary>
		/// Opens the store, writes container "7" with the given scope, disposes the writer, then
		/// commits so the changes reach the file.
		/// </summary>
		private static void Save(string strProject, string strUser, PersistentScope Scope, Action<StoreWriter> fnWrite)
		{
			using (var store = new ProjectStore(strProject, strUser))
			{
				using (var writer = new StoreWriter(store.GetContainer("7"), Scope))
					fnWrite(writer);
				store.Commit();
			}
		}

		[Fact]
		public void ProjectAndUserSettingsComeBackAndUserValuesOverride()
		{
			string strProject = FilePath("p.zvp"), strUser = FilePath("p.user");
			// Without a user file, both scopes are written to the project file, so "project name"
			// is stored there.
			Save(strProject, null, PersistentScope.Global | PersistentScope.User, w =>
			{
				w.UserSettings.Set("name", "project name");
				w.ProjectSettings.Set("port", 8889);
				w.ProjectSettings.Set("ids", new[] { 3, 4 });
				w.ProjectSettings.Set("dest", new XElement("ip", "127.0.0.1"));
			});
			// The second save opens the user file and writes only the user value. The project file
			// keeps its earlier contents.
			Save(strProject, strUser, PersistentScope.User, w => w.UserSettings.Set("name", "user name"));

			using (var store = new ProjectStore(strProject, strUser))
			{
				Assert.Equal(new[] { "7" }, store.ItemIds.ToArray());
				var reader = new StoreReader(store.GetContainer("7"));
				// With both files open, the user file's value overrides the project value.
				Assert.Equal("user name", reader.UserSettings.GetOrDefault("name", "none"));
				Assert.Equal(8889, reader.ProjectSettings.GetOrDefault("port", 0));
				var ids = new System.Collections.Generic.List<int>();
				// TryGet fills the list from the stored array of two ints.
				Assert.True(reader.ProjectSettings.TryGet("ids", ref ids));
				Assert.Equal(new[] { 3, 4 }, ids);
				Assert.True(reader.ProjectSettings.TryGet("dest", out XElement xe));
				Assert.Equal("127.0.0.1", xe.Value);
				Assert.Equal("fallback", reader.ProjectSettings.GetOrDefault("missing", "fallback"));
			}
			// Without the user file only the project value is there.
			using (var store = new ProjectStore(strProject))
				Assert.Equal("project name", new StoreReader(store.GetContainer("7")).UserSettings.GetOrDefault("name", "none"));
		}

		[Fact]
		public void DefaultDocumentIsStoredAndAMissingOneThrows()
		{
			string strProject = FilePath("d.zvp");
			// Default writes the item's default XML document, here a single "value" element.
			Save(strProject, null, PersistentScope.Global, w => w.Default.WriteElementString("value", "42"));

			using (var store = new ProjectStore(strProject))
			{
				var reader = new StoreReader(store.GetContainer("7"));
				Assert.True(reader.DefaultXmlDocumentExists);
				Assert.Equal("42", reader.DefaultAsXDocument.Root.Element("value").Value);

				// Container "8" was never written, so reading its default document throws instead
				// of returning empty.
				var other = new StoreReader(store.GetContainer("8"));
				Assert.False(other.DefaultXmlDocumentExists);
				Assert.Throws<InvalidFileException>(() => other.DefaultAsXDocument);
			}
		}

		[Fact]
		public void ImagesIconsAndWaveClipsAreStoredFoundAndRemoved()
		{
			string strProject = FilePath("i.zvp");
			// A short arbitrary byte array, only compared back byte for byte.
			byte[] abyWave = { 82, 73, 70, 70, 1, 2, 3 };
			var jpeg = new MemoryStream();
			// Saving the bitmap as JPEG makes the image loaded from this stream carry the JPEG
			// format, which the store keeps.
			using (var bmp = new Bitmap(8, 6))
				bmp.Save(jpeg, ImageFormat.Jpeg);

			Save(strProject, null, PersistentScope.Global, w =>
			{
				w.Replace("photo", Image.FromStream(jpeg), PersistentScopeSelection.Project);
				w.Replace("plain", new Bitmap(4, 4), PersistentScopeSelection.Project);
				w.Replace("icon", SystemIcons.Information, PersistentScopeSelection.Project);
				w.ReplaceWaveClip("beep", new MemoryStream(abyWave), PersistentScopeSelection.Project);
			});

			using (var store = new ProjectStore(strProject))
			{
				var reader = new StoreReader(store.GetContainer("7"));
				Image photo = reader.FindImage("photo", PersistentScopeSelection.Project);
				Assert.Equal(ImageFormat.Jpeg, photo.RawFormat);
				Assert.Equal(8, photo.Width);
				// A bitmap created in memory, with no source format, comes back as PNG.
				Assert.Equal(ImageFormat.Png, reader.FindImage("plain", PersistentScopeSelection.Project).RawFormat);
				Assert.NotNull(reader.FindIcon("icon", PersistentScopeSelection.Project));
				Assert.Equal(abyWave, reader.FindAudioWave("beep", PersistentScopeSelection.Project).ToArray());
				Assert.Null(reader.FindImage("none", PersistentScopeSelection.Project));

				// Removes the image through a new writer without Commit. The reader on the same
				// store sees the removal at once.
				using (var writer = new StoreWriter(store.GetContainer("7"), PersistentScope.Global))
					writer.RemoveImage("photo", PersistentScopeSelection.Project);
				Assert.Null(reader.FindImage("photo", PersistentScopeSelection.Project));
			}
		}

		[Fact]
		public void SecureSettingHidesTheSecretAndAWrongPasswordGivesTheDefault()
		{
			string strProject = FilePath("s.zvp");
			Save(strProject, null, PersistentScope.Global, w => w.ProjectSettings.SetSecure("key", "top secret", "pa55"));

			using (var store = new ProjectStore(strProject))
			{
				var settings = new StoreReader(store.GetContainer("7")).ProjectSettings;
				string strStored = null;
				Assert.True(settings.TryGet("key", ref strStored));
				// The stored text is the encrypted form, so the plain secret does not appear in
				// it.
				Assert.DoesNotContain("secret", strStored);
				Assert.Equal("top secret", settings.GetOrDefaultSecure("key", "none", "pa55"));
				// A wrong password gives the default value instead of throwing.
				Assert.Equal("none", settings.GetOrDefaultSecure("key", "none", "wrong"));

				// An altered value fails its check instead of decrypting to something else.
				char[] achAltered = strStored.ToCharArray();
				// Swapping the character between 'A' and 'B' guarantees the stored string really
				// changes.
				achAltered[30] = achAltered[30] == 'A' ? 'B' : 'A';
				Assert.Null(Security.AESThenHMAC.SimpleDecryptWithPassword(new string(achAltered), "pa55"));
			}
		}

		[Fact]
		public void CommitKeepsASaveAndDiscardLeavesTheFileAsItWas()
		{
			string strProject = FilePath("c.zvp");
			Save(strProject, null, PersistentScope.Global, w => w.ProjectSettings.Set("name", "kept"));
			byte[] abyBefore = File.ReadAllBytes(strProject);

			using (var store = new ProjectStore(strProject))
			{
				using (var writer = new StoreWriter(store.GetContainer("7"), PersistentScope.Global))
					writer.ProjectSettings.Set("name", "dropped");
				// Disposed without Commit.
			}

			// Disposing the store without Commit leaves the file identical byte for byte.
			Assert.Equal(abyBefore, File.ReadAllBytes(strProject));
			using (var store = new ProjectStore(strProject))
				Assert.Equal("kept", new StoreReader(store.GetContainer("7")).ProjectSettings.GetOrDefault("name", ""));
		}

		[Fact]
		public void ProjectScopeIsReadOnlyWhenAUserPackageIsOpen()
		{
			string strProject = FilePath("r.zvp"), strUser = FilePath("r.user");
			using (var store = new ProjectStore(strProject, strUser))
			{
				var writer = new StoreWriter(store.GetContainer("7"), PersistentScope.Global);
				// Saving project settings throws while the store has a user file. A Global-scope
				// writer also throws when asked for UserSettings.
				Assert.Throws<ArgumentException>(() => writer.ProjectSettings.Save());
				Assert.Throws<InvalidOperationException>(() => writer.UserSettings);
			}
		}
	}
}
