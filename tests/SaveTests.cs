/*
 * Tests saving and reading players and purchase histories through PlayerPrefs. Each test starts a
 * fresh scene and builds PersistentData through Scene, then uses Scene.Restart to read the stored
 * preferences back as a new start of the program would. Scene.SavedHistory writes histories in
 * SaveSystem's save format. The tests check which of a cloud and a local history
 * SynchronisePurchases keeps, what each item costs, when coins are credited and how locks follow
 * the bought flags.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class SaveTests
{
	[Fact]
	public void FirstStartSavesNewPlayersLaterStartsReadThemAndACorruptRecordIsRebuilt()
	{
		Scene.Fresh();
		var data = Scene.Data();
		// A first start with nothing saved gives ten players with ids 0 to 9: the first is human
		// and the other nine are AI.
		Assert.Equal(Enumerable.Range(0, 10), data.players.Select(p => p.id));
		Assert.Equal(new[] { PlayerType.Human }.Concat(Enumerable.Repeat(PlayerType.AI, 9)), data.players.Select(p => p.type));
		data.players[0].musicVolume = 0.25f;
		data.players[0].playerCharacter = Character.Kuromi;
		data.players[0].lapInfo["Track 02"] = new LapInfo { bestLap = 61.5f };
		data.Save();

		Scene.Restart();
		// After a restart only Player 0's record and the purchase history are stored, and Player 1
		// has no key.
		Assert.True(PlayerPrefs.HasKey("Player 0") && PlayerPrefs.HasKey("Purchases") && !PlayerPrefs.HasKey("Player 1"));
		var player = Scene.Data().players[0];
		Assert.Equal((0.25f, Character.Kuromi, 61.5f), (player.musicVolume, player.playerCharacter, player.lapInfo["Track 02"].bestLap));

		// A truncated record for Player 0 must not stop the start. The player falls back to volume
		// 1, while the separately stored history is still read (credit 900, tour 2, boat 3).
		PlayerPrefs.SetString("Player 0", "<PlayerData><id>");
		PlayerPrefs.SetString("Purchases", Scene.SavedHistory(900, ("tours", 2), ("boats", 3)));
		PlayerPrefs.Save();
		Scene.Restart();
		data = Scene.Data();
		Assert.Equal(1f, data.players[0].musicVolume);
		Assert.Equal((900u, true, true), (data.purchases.Credit, data.purchases.Tours.ElementAt(2), data.purchases.Boats.ElementAt(3)));
		// A further restart shows the rebuilt record was saved, because the stored player 0 now
		// holds HelloKitty rather than Kuromi.
		Scene.Restart();
		Assert.Equal(Character.HelloKitty, SaveSystem.RetrievePlayerDataLocal(0).playerCharacter);
		Assert.Equal(900u, SaveSystem.RetrievePurchaseHistoryLocal().Credit);
		Scene.NoExceptions();
	}

	// Cloud and local saved histories (credit, or -1 for none; the cloud's may have tour 2 bought).
	[Theory]
	[InlineData(-1, false, -1, 0u, null)]
	[InlineData(300, false, -1, 300u, "cloud")]
	[InlineData(-1, false, 300, 300u, "local")]
	[InlineData(500, false, 300, 500u, "cloud")]
	[InlineData(300, false, 500, 500u, "local")]
	[InlineData(0, true, 650, 0u, "cloud")]
	[InlineData(650, false, 650, 650u, "local")]
	public void SynchronisePurchasesKeepsTheHistoryWithMoreBoughtOrCredit(int cloud, bool cloudTour, int local, uint credit, string chosen)
	{
		Scene.Fresh();
		var data = Scene.Data();
		// With a cloud history, the test signs in, waits one frame, and stores the history as
		// UTF-16 bytes in cloud slot 0.
		if (cloud >= 0)
		{
			NerdGPG.Instance().signIn(null);
			Scene.Frames(1);
			var bought = cloudTour ? new[] { ("tours", 2) } : new (string, int)[0];
			NerdGPG.Instance().saveToCloud(0, Encoding.Unicode.GetBytes(Scene.SavedHistory((uint)cloud, bought)));
		}
		if (local >= 0) PlayerPrefs.SetString("Purchases", Scene.SavedHistory((uint)local));
		else PlayerPrefs.FilePath += ".none";
		// Clearing the log lets the count below see only this call's choice. The rows expect a
		// cloud history at credit 0 with tour 2 bought to beat a local 650, and equal credit (650,
		// 650) to pick local.
		Scene.Log.Clear();
		data.SynchronisePurchases();
		Assert.Equal(credit, data.purchases.Credit);
		Assert.Equal(chosen == "cloud" && cloudTour, data.purchases.Tours.ElementAt(2));
		Assert.Equal(chosen == null ? 0 : 1, Scene.Log.Count(l => l == "Log: Chose " + chosen + " history"));
		// The kept history is also written locally, so reading it back gives the same credit.
		Assert.Equal(credit, SaveSystem.RetrievePurchaseHistoryLocal().Credit);
	}

	[Fact]
	public void SaveSystemKeepsHistoriesAndPlayersInPlayerPrefs()
	{
		Scene.Fresh();
		// With nothing stored, both reads throw InvalidOperationException instead of returning
		// defaults.
		Assert.Throws<InvalidOperationException>(() => SaveSystem.RetrievePurchaseHistoryLocal());
		Assert.Throws<InvalidOperationException>(() => SaveSystem.RetrievePlayerDataLocal(3));
		PlayerPrefs.SetString("Purchases", Scene.SavedHistory(420, ("tours", 2), ("cars", 5), ("adventures", 19)));
		var history = SaveSystem.RetrievePurchaseHistoryLocal();
		// A save and re-read keep the credit and every flag, and adventures keep all 20 entries,
		// so index 19 survives.
		SaveSystem.SavePurchaseHistory(history, false);
		var back = SaveSystem.RetrievePurchaseHistoryLocal();
		Assert.Equal(420u, back.Credit);
		Assert.Equal(new[] { history.Tours, history.Planes, history.Cars, history.Boats, history.Characters, history.Adventures },
			new[] { back.Tours, back.Planes, back.Cars, back.Boats, back.Characters, back.Adventures });
		Assert.Equal(20, back.Adventures.Count());
		Assert.True(back.Cars.ElementAt(5) && back.Adventures.ElementAt(19));
	}

	[Fact]
	public void CostsAndItemListsFollowThePurchaseFlags()
	{
		var none = new PurchaseHistory();
		Assert.Empty(none.PurchasedItems);
		Assert.Equal(none.Items, none.UnpurchasedItems);
		// With nothing bought the total is 1300 + 1200 + 4800 + 2100 = 9400.
		Assert.Equal(2 * 650 + 4 * 300 + 24 * 200 + 15 * 140, none.TotalPurchasableCost);

		Scene.Fresh();
		PlayerPrefs.SetString("Purchases", Scene.SavedHistory(0, ("tours", 2), ("characters", 5), ("planes", 3), ("adventures", 7), ("boats", 1)));
		var some = SaveSystem.RetrievePurchaseHistoryLocal();
		// Boat 1 is bought but not listed, and the cost falls only by tour 650, character 300,
		// plane 200 and adventure 140; the lock test below likewise expects vehicle indices below
		// 2 never to be locked.
		Assert.Equal(new[] { (PurchaseMode.Tour, 2), (PurchaseMode.Character, 5), (PurchaseMode.Plane, 3), (PurchaseMode.Adventure, 7) },
			some.PurchasedItems.Select(p => (p.mode, p.id)));
		Assert.Equal(some.Items.Count() - 4, some.UnpurchasedItems.Count());
		Assert.Equal(none.TotalPurchasableCost - 650 - 300 - 200 - 140, some.TotalPurchasableCost);
	}

	[Fact]
	public void CoinsAreAddedOnlyWhenPaidAndSpentOnItems()
	{
		Scene.Fresh();
		var data = Scene.Data();
		SignIn.Begin();
		Assert.True(Scene.Until(() => SignIn.IsSignedIn && !SignIn.IsSigningIn, 10));
		MenuController.MenuHistory.Clear();
		MenuController.MenuHistory.Push(Menus.MainMenu);
		var history = data.purchases;
		// Without a paid answer from IAP, buying 900 coins adds nothing.
		history.PurchaseCredit(900);
		Assert.Equal(0u, history.Credit);
		try
		{
			IAP.answerPaid = true;
			history.PurchaseCredit(900);
			history.PurchaseCredit(900);
		}
		finally { IAP.answerPaid = false; }
		Assert.Equal(1800u, history.Credit);

		history.PurchaseTour(2);
		history.PurchaseCharacter(5);
		history.PurchaseAdventure(7);
		history.PurchasePlane(3);
		history.PurchaseBoat(4);
		history.PurchaseCar(5);
		// Traced: 1800 - 650 (tour) - 300 (character) - 140 (adventure) - 3 × 200 (plane, boat,
		// car) = 110, which is too little for adventure 8 at 140, so that one stays unbought.
		Assert.Equal(1800u - 650 - 300 - 140 - 3 * 200, history.Credit);
		Assert.True(history.Tours.ElementAt(2) && history.Characters.ElementAt(5) && history.Adventures.ElementAt(7));
		Assert.True(history.Planes.ElementAt(3) && history.Boats.ElementAt(4) && history.Cars.ElementAt(5));
		history.PurchaseAdventure(8);
		Assert.False(history.Adventures.ElementAt(8));
		Assert.Equal(110u, history.Credit);

		try
		{
			IAP.answerPaid = true;
			history.PurchaseCredit(4800);
			history.PurchaseCredit(4800);
			// Both 4800 packs are credited but the 400 pack is not and logs no paid line, giving
			// 110 + 9600 = 9710, which a restart reads back from the local save.
			history.PurchaseCredit(400);
		}
		finally { IAP.answerPaid = false; }
		Assert.Equal(110u + 9600, history.Credit);
		Assert.DoesNotContain("Log: IAP: purchase 400coins paid", Scene.Log);
		Scene.Restart();
		var saved = SaveSystem.RetrievePurchaseHistoryLocal();
		Assert.Equal((9710u, true), (saved.Credit, saved.Cars.ElementAt(5)));
		Scene.NoExceptions();
	}

	[Fact]
	public void LocksFollowTheFreeItemsAndThePurchaseFlags()
	{
		Scene.Fresh();
		var data = Scene.Data();
		PlayerPrefs.SetString("Purchases", Scene.SavedHistory(0, ("adventures", 6), ("tours", 3), ("characters", 4), ("planes", 2), ("boats", 3), ("cars", 4)));
		data.SynchronisePurchases();
		// Expected locks are adventure 5 (4 is open though unbought, 6 is bought), tour 2, and
		// character 5 alone among 0 to 5.
		Assert.Equal(new[] { false, true, false }, new[] { 4, 5, 6 }.Select(UnlockUtility.DetermineAdventureLock));
		Assert.Equal(new[] { false, true, false }, new[] { 1, 2, 3 }.Select(UnlockUtility.DetermineTourLock));
		Assert.Equal(new[] { false, false, false, false, false, true }, Enumerable.Range(0, 6).Select(i => UnlockUtility.DetermineCharacterLock(i, null)));
		foreach (var (mode, bought) in new[] { (VehicleMode.Air, 2), (VehicleMode.Water, 3), (VehicleMode.Land, 4) })
		{
			data.VehicleMode = mode;
			// In each mode the expected lock is i >= 2 and not the index bought in that list; for
			// example, Air with plane 2 bought locks 3, 4 and 5.
			Assert.Equal(Enumerable.Range(0, 6).Select(i => i >= 2 && i != bought), Enumerable.Range(0, 6).Select(i => UnlockUtility.DetermineVehicleLock(i, null)));
		}
	}
}
