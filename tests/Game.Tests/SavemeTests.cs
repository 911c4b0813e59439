using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The saveme library, on files and through the saveme.php stand-in.
public class SavemeTests : GameTest {
	class Runner : MonoBehaviour { }

	// The request runs in real time: frames go on until it is answered.
	static bool Answered(System.Func<bool> done, double seconds) {
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < seconds) { EngineHost.Frame(); System.Threading.Thread.Sleep(5); }
		return done();
	}

	void Fill() {
		saveme.SetPath(SaveDir + "/");
		saveme.SetFileExtension(".dat");
		saveme.ClearAll();
		saveme.AddData<int>(7, "count");
		saveme.AddData<string>("Two Words;\nand a line", "text");
		saveme.AddData<float>(0.25f, "vol", 1);
	}

	void AssertFilled() {
		Assert.Equal(7, saveme.GetData<int>("count", 0));
		Assert.Equal("Two Words;\nand a line", saveme.GetData<string>("text", 0));
		Assert.Equal(0.25f, saveme.GetData<float>("vol", 1));
	}

	[Fact]
	public void TaggedRowsRoundTripPlainAndEncrypted() {
		Fill();
		saveme.AddData<int>(8, "count");
		Assert.Equal(8, saveme.GetData<int>("count", 0));
		saveme.AddData<int>(7, "count");
		saveme.SaveFile("plain", false);
		saveme.SetKey("REPLACE_WITH_32_CHAR_SAVE_KEY_00");
		saveme.SaveFile("secret", true);
		Assert.Contains("@:count?=", File.ReadAllText(SaveDir + "/plain.dat"));
		Assert.DoesNotContain("count", File.ReadAllText(SaveDir + "/secret.dat"));

		saveme.ClearAll();
		Assert.Equal(0, saveme.GetData<int>("count", 0));
		saveme.LoadFile("plain", false);
		// A saveme component made later keeps the path and the rows.
		new GameObject("lib").AddComponent<saveme>();
		Assert.Equal(SaveDir + "/", saveme.GetPath());
		AssertFilled();
		saveme.ClearAll();
		saveme.LoadFile("secret", true);
		AssertFilled();
		saveme.ClearRow(1);
		Assert.Equal(0f, saveme.GetData<float>("vol", 1));

		// A save that fails on a key of the wrong size leaves its file closed.
		saveme.SetKey("short");
		Assert.ThrowsAny<System.Exception>(() => saveme.SaveFile("secret", true));
		File.Open(SaveDir + "/secret.dat", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
	}

	[Fact]
	public void FilesAreListedSearchedAndDeleted() {
		Fill();
		saveme.SaveFile("one", false);
		saveme.SaveFile("two", false);
		// An empty name writes no file and is not saved.
		saveme.SaveFile("", false);
		Assert.False(saveme.IsFileSaved);
		Assert.Equal(new[] { "one", "two" }, saveme.GetLocalFileNames(SaveDir).Cast<string>().OrderBy(n => n));
		Assert.Equal(2, saveme.GetExistingLocalFiles(SaveDir));
		Assert.Equal(new[] { "one", "two" }, saveme.SearchFor("WORDS").Cast<string>().OrderBy(n => n));
		Assert.Empty(saveme.SearchFor("absent"));
		saveme.DeleteFile("one");
		Assert.Equal(new[] { "two" }, saveme.GetLocalFileNames(SaveDir).Cast<string>());
	}

	[Fact]
	public void TexturesRoundTripAndResize() {
		Fill();
		var tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
		tex.SetPixels(new[] { new Color(1, 0, 0, 1), new Color(0, 1, 0, 1), new Color(0, 0, 1, 1), Color.white });
		tex.Apply();
		saveme.AddData<Texture2D>(tex, "pic", 2);
		saveme.AddData<Texture2D>(new Texture2D(3, 3, TextureFormat.RGBA32, false), "pic", 3);
		saveme.SaveFile("pic", false);
		saveme.ClearAll();
		saveme.LoadFile("pic", false);
		Texture2D back = saveme.GetData<Texture2D>("pic", 2);
		Assert.Equal(tex.GetPixels(), back.GetPixels());
		// Each texture read is one of its own, which a later read leaves as it is.
		Assert.Equal(3, saveme.GetData<Texture2D>("pic", 3).width);
		Assert.Equal(2, back.width);

		Texture2D big = saveme.Texture2DResize(back, 4, 4);
		Assert.Equal(4, big.width);
		Assert.Equal(new Color(1, 0, 0, 1), big.GetPixel(0, 0));
	}

	[Fact]
	public void SavesToAndLoadsFromTheWeb() {
		int port = 18000 + System.Environment.ProcessId % 1000;
		using (var server = new SavemeServer(port, "pw")) {
			var runner = new GameObject("web").AddComponent<Runner>();
			saveme.SetUrl(server.Url);
			Fill();
			saveme.AddData<int>(5, "gap", 3);
			saveme.SaveFileToWeb("webfile", "wrong", false, runner);
			Assert.False(Answered(() => saveme.IsFileSaved, 1.5));
			saveme.SaveFileToWeb("webfile", "pw", false, runner);
			Assert.True(Answered(() => saveme.IsFileSaved, 30));

			saveme.ClearAll();
			saveme.LoadFileFromWeb("webfile", false, runner);
			Assert.True(Answered(() => saveme.IsFileLoaded, 30));
			AssertFilled();
			// A row after unset ones keeps its place; the download's progress is read as it goes.
			Assert.Equal(5, saveme.GetData<int>("gap", 3));
			Assert.Equal(1f, saveme.Progress);
		}
	}
}
