// The premium version through billing and the device key; the key check and the price from the store.
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PremiumTest : GameTest {
	/// <summary>
	/// The device key file: the purchase test checks that it appears, and the key test truncates
	/// and alters it.
	/// </summary>
	string KeyPath {
		get { return Path.Combine(SaveFolder, "utilsSave.txt"); }
	}

	/// <summary>
	/// Runs under en-US and fr-FR, which write decimals with a dot and a comma. The price must
	/// still read as 1.99, and the currency symbol must stay "€" whatever the culture.
	/// </summary>
	[Theory]
	[InlineData("en-US")]
	[InlineData("fr-FR")]
	public void TheInventoryQueriedAtStartGivesThePremiumPrice(string culture) {
		// CurrentCulture belongs to the current thread, so it is restored in finally even when an
		// assertion fails; otherwise later tests would run in French.
		CultureInfo before = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo(culture);
		try {
			Restart();
			ShopManager.ShopItem item = PersistantData.Instance.shopManager.item["premium"];
			Assert.Equal(("premium", 1.99f, "€"), (item.id, item.price, item.currency));
		} finally {
			CultureInfo.CurrentCulture = before;
		}
	}

	[Fact]
	public void BuyingStaysLiteUntilAPurchaseIsReported() {
		// Choosing Hard while in lite opens the buy screen, level 6. Clicking Buy alone unlocks
		// nothing: isLite stays true and no key file is written.
		Do("click OptionButton", "wait 0.1", "click HardButton", "wait 0.1", "click BuyButton", "wait 0.1");
		Assert.Equal((6, true), (Application.loadedLevel, GameManager.isLite));
		Assert.False(File.Exists(KeyPath));
		// Stands in for the store's callback. One short wait later the key file exists, the game
		// is back on level 0 and the lite band is gone.
		GoogleIABManager.ReportPurchase("premium");
		Do("wait 0.1");
		Assert.True(File.Exists(KeyPath));
		Assert.Equal((0, false), (Application.loadedLevel, GameManager.isLite));
		Assert.DoesNotContain("LiteBand", Screen);
		// After a restart the unlocked state must come back from the saved key alone.
		Restart();
		Assert.False(GameManager.isLite);
		Assert.DoesNotContain("LiteBand", Screen);
		// Once premium, Hard sets EXPERT instead of opening the buy screen, and the choice
		// survives a restart.
		Do("click OptionButton", "wait 0.1", "click HardButton");
		Assert.Equal(GameMode.EXPERT, Game.difficulty);
		Restart();
		Assert.Equal(GameMode.EXPERT, Game.difficulty);
		// Marks the tutorial as done so that Play opens the map straight away.
		PlayerPrefs.SetInt("TutoDone", 1);
		Do("click PlayButton", "wait 0.1");
		Assert.DoesNotContain("LiteTip", Screen);
	}

	[Fact]
	public void AWrongOrShortKeyGivesTheLiteVersion() {
		// Starts from a valid key, then tries two bad ones. Each must give lite.
		Utils.generateDaKey();
		byte[] key = File.ReadAllBytes(KeyPath);
		File.WriteAllBytes(KeyPath, key.Take(key.Length - 1).ToArray());
		Restart();
		Assert.True(GameManager.isLite);
		// key still holds all the original bytes, because Take wrote a shorter copy. Flipping the
		// low bit of the first byte gives a key of the right length but the wrong content.
		key[0] ^= 1;
		File.WriteAllBytes(KeyPath, key);
		Restart();
		Assert.True(GameManager.isLite);
	}
}
