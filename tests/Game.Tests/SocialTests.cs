// Chat, the seven-day gift and the month cards, the store with coins and the real-money
// purchase, from the main screen as a player would, against the server stand-in started in this process.
using System;
using System.Linq;
using Host;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SocialTests : IDisposable
    {
        ServerHost server;

        public void Dispose()
        {
            if (server != null) server.Stop();
        }

        static MainScreen_Model Main
        {
            get { return (MainScreen_Model)UnityEngine.Object.FindObjectOfType<MainScreen_View>().GetComponent<NguiRootContext>().Context; }
        }

        // The first global message asks for its cost; once sent, every player hears it and pays for it.
        [Fact]
        public void GlobalChatConfirmsItsCostOnceAndIsHeardBack()
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = Harness.EnterMainScreen(server);
            Screens.Press("OpenChat");
            Screens.Type("InputMsg", "Hello, sector");
            Screens.Press("ChatSend");
            Assert.Contains("costs [00FF00]10[-] coins", Harness.Shown("Msg"));
            Screens.Press("rightButton");
            Assert.True(Harness.RunUntil(() => Main.GlobalChatList.Count == 1));
            Assert.Equal("Hello, sector", Main.GlobalChatList.GetItem(0).Msg);
            Assert.Equal("Vega", Main.GlobalChatList.GetItem(0).PlayerName);
            Assert.Equal(990, Player.player.Coin);
            Assert.Equal(990, me.coin);

            Screens.Type("InputMsg", "Again");
            Screens.Press("ChatSend");
            Assert.True(Harness.RunUntil(() => Main.GlobalChatList.Count == 2));
            Assert.Equal(980, me.coin);
        }

        // Today's gift of the seven is claimed once; a bought month card gives its daily award once.
        [Fact]
        public void SevenDayGiftAndMonthCardAwardAreClaimed()
        {
            server = LoginTests.StartGameAndServer();
            server.world.Player("guest-returning").monthCards[61] = 30;
            PlayerState me = Harness.EnterMainScreen(server);
            Assert.True(Harness.RunUntil(() => Main.GiftList.GetItem(0).CanGet));
            Screens.Press("ShowLoginGiftPanel");
            Screens.Press("GiftList.0.GetGift");
            Assert.True(Harness.RunUntil(() => Main.GiftList.GetItem(0).IsGet));
            Assert.Equal(new[] { 1005, 5200, 5100 }, new[] { Player.player.Coin, Player.player.Metal, Player.player.Crystal });
            Assert.Equal(1, me.giftClaimed);

            Assert.True(Main.MonthCardList.GetItem(0).CanGet);
            Screens.Press("MonthCardList.0.GetAward");
            Assert.True(Harness.RunUntil(() => Player.player.Coin == 1055));
            Assert.Equal(510, Player.player.CorpsMerit);
            Assert.False(Main.MonthCardList.GetItem(0).CanGet);
            Assert.Equal(29, me.monthCards[61]);
        }

        // A new commander hears of the gift before the main screen is first shown, and can claim it there.
        [Fact]
        public void NewCommanderCanClaimTheFirstDaysGift()
        {
            server = LoginTests.StartGameAndServer();
            Assert.True(Harness.EnterGame());
            Screens.Type("InputName", "Orion");
            Screens.Press("CheckName");
            Assert.True(Harness.RunUntil(() => TorleVan.UI.UIManager.current.currentTag == TorleVan.UI.UiTag.MainScreen, 15));
            Assert.True(Main.GiftList.GetItem(0).CanGet);
            Screens.Press("GiftList.0.GetGift");
            Assert.True(Harness.RunUntil(() => Player.player.Coin == 1005));
        }

        // The energy shortcut opens the resource tab; energy and metal are bought with coins, and
        // the coin pack not yet bought shows its double reward.
        [Fact]
        public void StoreSellsEnergyAndMetalForCoins()
        {
            server = LoginTests.StartGameAndServer();
            server.world.Player("guest-returning").energy = 40;
            PlayerState me = Harness.EnterMainScreen(server);
            Screens.Press("openEnergy");
            Assert.Equal(3, Store_Model.CurrentIndex);
            Assert.Equal(new[] { "Metal", "Crystal", "Energy" }, Store_View.model.ItemList.Items.Select(x => x.Info));
            Screens.Press("ItemList.2.BuyAction");
            Assert.Equal("Buy 60 energy?", Harness.Shown("Msg"));
            Screens.Press("rightButton");
            Assert.True(Harness.RunUntil(() => Player.player.Energy == 100));
            Assert.Equal(980, Player.player.Coin);

            Screens.Press("ItemList.0.BuyAction");
            Screens.Press("rightButton");
            Assert.True(Harness.RunUntil(() => Player.player.Metal == 7500));
            Assert.Equal(967, Player.player.Coin);
            Assert.Equal(967, me.coin);

            Screens.Find("Store/1").SendMessage("OnClick");
            Assert.True(Harness.RunUntil(() => Store_View.model.ItemList.GetItem(0).IsDouble));
        }

        // A real-money purchase ends unpaid and unlocks the store; an order cached on the phone is sent
        // again after login, refused by the server's receipt check, and dropped from the cache.
        [Fact]
        public void PurchaseEndsUnpaidAndACachedOrderIsRefused()
        {
            server = LoginTests.StartGameAndServer();
            PlayerPrefs.SetString(StoreManager.CACHE_PURCHASE_ORDER, "{\"orderId\":\"GPA.1\",\"productId\":\"coin_100\"}#c2ln");
            PlayerState me = Harness.EnterMainScreen(server);
            Assert.True(Harness.RunUntil(() => PlayerPrefs.GetString(StoreManager.CACHE_PURCHASE_ORDER) == ""
                && Screens.Show("").Contains("The purchase could not be verified.")));
            Assert.Equal(1000, me.coin);

            Screens.Press("openStore");
            Screens.Press("ItemList.0.BuyAction");
            Assert.True(Store_Model.InPay);
            Assert.True(Harness.RunUntil(() => !Store_Model.InPay && Screens.Show("").Contains("Text = Purchase Failed")));
            Assert.Equal(1000, Player.player.Coin);
            Assert.Equal(1000, me.coin);
        }
    }
}
