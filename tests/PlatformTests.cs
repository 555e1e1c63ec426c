/*
 * Checks that ManagerAsset copies bundles from a prepared StreamingAssets folder into Saves and
 * serves assets from them, and that the TextMeshPro example scenes run through the host's command
 * runner; both tests end by expecting no errors.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PlatformTests : GameTest
{
	[Fact]
	public void AssetManagerCopiesBundlesAndLoadsFromThem()
	{
		Boot();
		// StreamingAssets made for the try: a speech bundle, a bundle "items" and its copy under AssetBundles/.
		string streaming = Path.Combine(Saves, "StreamingAssets");
		Directory.CreateDirectory(Path.Combine(streaming, "AssetBundles"));
		foreach (string file in new[] { "speech", "items", "AssetBundles/items" })
			File.WriteAllText(Path.Combine(streaming, file), "bundle " + file);
		// This is set before ManagerAsset is built and LoadRes runs, so both see the prepared
		// folder.
		Engine.StreamingAssetsPath = streaming;

		ManagerAsset assets = new ManagerAsset();
		assets.LoadRes();
		Assert.Equal("bundle speech", File.ReadAllText(Path.Combine(Saves, "speech")));
		Assert.Equal(1.5f, ((AudioClip)assets.GetAssetSpeech("Sounds/SPEECH/1001")).length, 3);
		Assert.Equal("iKey_1", assets.GetAsset("caseItems/iKey_1", "items").name);
		Assert.True(File.Exists(Path.Combine(Saves, "items")));
		Assert.True(assets.IsBundleExists("items"));
		// The speech file was copied to Saves, yet this check reports false, so it is more than a
		// file test there.
		Assert.False(assets.IsBundleExists("speech"));
		Main.instance.StartCoroutine(assets.WaitForDownload("Texts/preInventory", "Items"));
		// The coroutine runs on Main.instance, and this wait lets it finish before GetBundleLoad
		// is read.
		Run("wait 0.1");
		Assert.IsType<TextAsset>(assets.GetBundleLoad());
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void TextMeshProExamplesRunFromTheHost()
	{
		string bench = Run("example Benchmark03");
		Assert.StartsWith("Benchmark03: 12 TextMeshPro objects", bench);
		// Split yields one more piece than there are matches, so minus one counts the twelve
		// identical object descriptions.
		Assert.Equal(12, bench.Split("\"@\" size 96 color RGBA(1.000, 1.000, 0.000, 1.000) at (0.00, 0.00, 0.00)").Length - 1);

		// "Shake\nme": 7 characters on 2 lines, each scaled by 0.95 to 1.05 anew every 0.1 s.
		string[] shake = Run("example VertexShakeB").Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
		// There are 16 lines: index 0 is a header, 1 to 7 are pose 1's characters, 8 is the pose 2
		// header, and 9 to 15 are pose 2's characters.
		Assert.Equal(16, shake.Length);
		Assert.Equal("VertexShakeB pose 2:", shake[8].Trim());
		string[] scales = System.Array.ConvertAll(shake, l => l.Substring(l.LastIndexOf(' ') + 1));
		for (int i = 1; i < 16; i++) {
			if (i == 8)
				continue;
			float scale = float.Parse(scales[i], System.Globalization.CultureInfo.InvariantCulture);
			Assert.InRange(scale, 0.95f, 1.05f);
		}
		// The two poses must differ, which shows the characters were rescaled between them.
		Assert.NotEqual(scales[1..8], scales[9..16]);
		Assert.Equal("", Errors.ToString());
	}
}
