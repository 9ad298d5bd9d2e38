/*
 * Unit tests that start a ProbeBot over an in-memory Market and check the views that dorvoLin.Bots
 * builds around the API: binding parameters by position, account and symbol lookups, round trips
 * for positions and pending orders, history after a close, and bars built from ticks. xUnit
 * creates a new BotTests for each fact, so each test gets its own Market, and ticks or positions
 * from one test never reach another. Start wires a bot the way a terminal does. RefusingApi checks
 * the views against an API whose every lookup fails.
 */
using System;
using dorvoLin.Bots;
using TraderAPI;
using Xunit;

namespace dorvoLin.Tests
{
    /// <summary>
    /// A bot as a terminal starts it: dorvoLin.Bots' views over the in-memory market of stubs/TraderAPI.
    /// </summary>
    public class ProbeBot : Bot
    {
        /// <summary>
        /// The declared values are what a field keeps when Init gets fewer values than there are
        /// fields; the no-argument Start below relies on Day staying Monday and Name staying
        /// "declared".
        /// </summary>
        public DayOfWeek Day = DayOfWeek.Monday;
        public int Count = 1;
        /// <summary>
        /// The test expects this object-typed field to be passed over without using up a value: in
        /// the five-value start, 1.5 goes on to Ratio and Skipped stays "kept".
        /// </summary>
        public object Skipped = "kept";
        public double Ratio = 0.5;
        public string Name = "declared";
        /// <summary>
        /// Flag has no initializer, so it is false unless Init sets it; in the five-value start the
        /// fifth value, true, lands here.
        /// </summary>
        public bool Flag;
    }

    /// <summary>
    /// An API that refuses every lookup and writes nothing back.
    /// </summary>
    class RefusingApi : IPendingOrders, IExecutedOrders, IDeals
    {
        /// <summary>
        /// Count reports one item, so index 0 is in range, and a null from the views can't come
        /// from an empty list.
        /// </summary>
        public int Count { get { return 1; } }
        /// <summary>
        /// Every GetItem and GetById, for all three record types, returns Failure and leaves the
        /// ref argument untouched; the test expects the views to turn that into null.
        /// </summary>
        public ErrorType GetItem(int index, ref TPendingOrder order) { return ErrorType.Failure; }
        public ErrorType GetById(int id, ref TPendingOrder order) { return ErrorType.Failure; }
        public ErrorType GetItem(int index, ref TExecutedOrder order) { return ErrorType.Failure; }
        public ErrorType GetById(int id, ref TExecutedOrder order) { return ErrorType.Failure; }
        public ErrorType GetItem(int index, ref TDeal deal) { return ErrorType.Failure; }
        public ErrorType GetById(int id, ref TDeal deal) { return ErrorType.Failure; }
        /// <summary>
        /// The operations return a nonzero code, which these tests treat elsewhere as failure.
        /// </summary>
        public int Open(ref TOpenPendingOrderOperation operation, ref int orderId, bool isJustCheck, bool isAsync) { return 1; }
        public int Modify(ref TModifyPendingOrderOperation operation, bool isJustCheck, bool isAsync) { return 1; }
        public int Delete(int orderId, bool isAsync) { return 1; }
        public int Select(bool isAsync, int timeout) { return 1; }
    }

    public class BotTests
    {
        /// <summary>
        /// A fixed clock; every pushed tick and every expected bar or order time is derived from
        /// it.
        /// </summary>
        static readonly DateTime Now = new DateTime(2026, 1, 5, 10, 0, 0);
        readonly Market market = new Market();

        /// <summary>
        /// Calls Init as a terminal would: an API that the market builds for EURUSD with tag probe
        /// and timer 500, then the market's collections, then the values wrapped in Parameters in
        /// the order given, which is the order in which they bind to fields.
        /// </summary>
        ProbeBot Start(params object[] values)
        {
            ProbeBot bot = new ProbeBot();
            bot.Init(market.CreateTraderAPI(new TBotParams { SymbolName = "EURUSD", Tag = "probe", TimerValue = 500 }),
                market.PendingOrders, market.Positions, market.ExecutedOrders, market.Deals, market.SymbolGroups,
                market.Symbols, market.Bars, new Parameters(values));
            return bot;
        }

        [Fact]
        public void InitSetsParametersByPosition()
        {
            // Five values for six fields: Day gets Friday, Count gets 3, Skipped takes none, so
            // 1.5 reaches Ratio, "given" reaches Name and true reaches Flag.
            ProbeBot bot = Start(DayOfWeek.Friday, 3, 1.5, "given", true);
            Assert.Equal(DayOfWeek.Friday, bot.Day);
            Assert.Equal(3, bot.Count);
            Assert.Equal("kept", bot.Skipped);
            Assert.Equal(1.5, bot.Ratio);
            Assert.Equal("given", bot.Name);
            Assert.True(bot.Flag);
            Assert.Equal("probe", bot.BotParams.Tag);
            Assert.Equal(500, bot.BotParams.TimerValue);
            Assert.Equal("EURUSD", bot.Symbol.SymbolName);

            // With no values, every field keeps its declared initializer.
            ProbeBot declared = Start();
            Assert.Equal(DayOfWeek.Monday, declared.Day);
            Assert.Equal("declared", declared.Name);
        }

        [Fact]
        public void AccountIsNullWithoutAnAccount()
        {
            ProbeBot bot = Start();
            Assert.Equal(market.Account.AccountId, bot.Account.AccountId);
            Assert.Equal(market.Account.Balance, bot.Account.Balance);
            Assert.Equal(market.Account.Leverage, bot.Account.Leverage);
            Assert.Equal(market.Account.MinLot, bot.Account.MinLot);
            // The same bot saw the full account a moment ago; after the AccountId becomes -1 the
            // test expects Account to give null, so the view must read the market on each access.
            market.Account.AccountId = -1;
            Assert.Null(bot.Account);
        }

        [Fact]
        public void SymbolsAndGroupsAreFoundOrNull()
        {
            // The tick is pushed before Start, and Symbol.Quote.Ask is expected to show its
            // 1.1002.
            market.PushTick(Now, "EURUSD", 1.1, 1.1002);
            ProbeBot bot = Start();
            Assert.Equal(5, bot.Symbol.Digits);
            Assert.Equal(1.1002, bot.Symbol.Quote.Ask);
            Assert.Equal("EURUSD", bot.Symbols.Find("EURUSD").SymbolName);
            Assert.NotNull(bot.Symbols[bot.Symbols.Count - 1]);
            // Index Count is one past the end and gives null rather than throwing; the same holds
            // for groups, and for unknown names and ids.
            Assert.Null(bot.Symbols[bot.Symbols.Count]);
            Assert.Null(bot.Symbols.Find("NOSUCH"));
            SymbolGroup group = bot.SymbolGroups.Find(bot.Symbol.SymbolGroupId);
            Assert.Equal(group.Name, bot.SymbolGroups[0].Name);
            Assert.True(bot.SymbolGroups.Count >= 2);
            Assert.Null(bot.SymbolGroups[bot.SymbolGroups.Count]);
            Assert.Null(bot.SymbolGroups.Find(-5));
        }

        [Fact]
        public void PositionsOpenFindModifyCheckClose()
        {
            market.PushTick(Now, "EURUSD", 1.1, 1.1002);
            ProbeBot bot = Start();
            // A return of 0 means success and the new id comes back through the out argument;
            // every later call is checked the same way, with nonzero meaning failure.
            Assert.Equal(0, bot.Positions.Open("EURUSD", PositionType.Buy, 0.1, 0, 0, 0, 0, "pos", out int id));
            Assert.Equal(id, bot.Positions[0].PositionId);
            Position position = bot.Positions.Find(id);
            Assert.Equal((int)PositionType.Buy, position.PositionType);
            Assert.Equal("pos", position.Label);

            // PositionId starts at -1, and Open(ref) is expected to overwrite it with the new id,
            // which Find then uses.
            OpenPositionOperation operation = new OpenPositionOperation { SymbolName = "EURUSD", PositionType = (int)PositionType.Sell, Volume = 0.2, Label = "op", PositionId = -1 };
            Assert.Equal(0, bot.Positions.Open(ref operation));
            Assert.Equal("op", bot.Positions.Find(operation.PositionId).Label);
            Assert.NotEqual(0, bot.Positions.Open("NOSUCH", PositionType.Buy, 0.1, 0, 0, 0, 0, "", out _));

            Assert.Equal(0, bot.Positions.Modify(id, 1.2, 1.0));
            Assert.Equal(1.2, bot.Positions.Find(id).TakeProfit);
            Assert.Equal(1.0, bot.Positions.Find(id).StopLoss);
            // A close at 1.2 is well above the 1.1002 ask, so a 0.1 buy checked there is expected
            // to show a positive profit and margin.
            Assert.Equal(0, bot.Positions.Check("EURUSD", PositionType.Buy, 0.1, 1.2, out double margin, out double profit));
            Assert.True(margin > 0 && profit > 0);

            // After this close only the sell opened through the operation is left, so Count is 1,
            // index 1 is past the end, and closing or modifying the same id again fails.
            Assert.Equal(0, bot.Positions.Close(id));
            Assert.Null(bot.Positions.Find(id));
            Assert.Equal(1, bot.Positions.Count);
            Assert.Null(bot.Positions[1]);
            Assert.NotEqual(0, bot.Positions.Close(id));
            Assert.NotEqual(0, bot.Positions.Modify(id, 1.2, 1.0));
        }

        [Fact]
        public void PendingOrdersOpenFindModifyDelete()
        {
            market.PushTick(Now, "EURUSD", 1.1, 1.1002);
            ProbeBot bot = Start();
            Assert.Equal(0, bot.PendingOrders.Open("EURUSD", OrderType.BuyStop, 0.5, 1.14, 1.18, 1.1, "ord", out int id));
            Assert.Equal(id, bot.PendingOrders[0].OrderId);
            PendingOrder order = bot.PendingOrders.Find(id);
            Assert.Equal((int)OrderType.BuyStop, order.OrderType);
            Assert.Equal("ord", order.Label);
            // OpenDate is expected to be the time of the last pushed tick, not the wall clock.
            Assert.Equal(Now, order.OpenDate);

            // OrderId is left at its default 0, and Open(ref) is expected to fill it in.
            OpenPendingOrderOperation operation = new OpenPendingOrderOperation { SymbolName = "EURUSD", OrderType = (int)OrderType.SellStop, Volume = 0.1, Price = 1.09, Label = "op" };
            Assert.Equal(0, bot.PendingOrders.Open(ref operation));
            Assert.Equal("op", bot.PendingOrders.Find(operation.OrderId).Label);

            // Modify takes volume, price, take-profit and stop-loss in that order, as the four
            // assertions below show.
            Assert.Equal(0, bot.PendingOrders.Modify(id, 0.3, 1.13, 1.17, 1.11));
            order = bot.PendingOrders.Find(id);
            Assert.Equal(0.3, order.Volume);
            Assert.Equal(1.13, order.OpenPrice);
            Assert.Equal(1.17, order.TakeProfit);
            Assert.Equal(1.11, order.StopLoss);

            Assert.Equal(0, bot.PendingOrders.Delete(id));
            Assert.Null(bot.PendingOrders.Find(id));
            // With the first order deleted only the SellStop remains, so index 1 is past the end.
            Assert.Null(bot.PendingOrders[1]);
            Assert.NotEqual(0, bot.PendingOrders.Delete(id));
        }

        [Fact]
        public void LookupsThatTheApiRefusesGiveNull()
        {
            RefusingApi api = new RefusingApi();
            // Each view is built straight on the refusing API; a Failure from GetItem or GetById
            // is expected to come back as null, not as a record of default fields.
            Assert.Null(new PendingOrders(api)[0]);
            Assert.Null(new PendingOrders(api).Find(1));
            Assert.Null(new ExecutedOrders(api)[0]);
            Assert.Null(new ExecutedOrders(api).Find(1));
            Assert.Null(new Deals(api)[0]);
            Assert.Null(new Deals(api).Find(1));
        }

        [Fact]
        public void HistoryAfterAClose()
        {
            market.PushTick(Now, "EURUSD", 1.1, 1.1002);
            ProbeBot bot = Start();
            bot.Positions.Open("EURUSD", PositionType.Buy, 0.1, 0, 0, 0, 0, "pos", out int id);
            // One second later the bid is 1.1005, and the buy is expected to close at that price
            // and time.
            market.PushTick(Now.AddSeconds(1), "EURUSD", 1.1005, 1.1007);
            bot.Positions.Close(id);

            // Select fills the history; two executed orders are expected, the opening one and the
            // closing one, with the closing one at index 1.
            Assert.Equal(0, bot.ExecutedOrders.Select());
            Assert.Equal(2, bot.ExecutedOrders.Count);
            ExecutedOrder closing = bot.ExecutedOrders.Find(bot.ExecutedOrders[1].OrderId);
            Assert.Equal(Now.AddSeconds(1), closing.CloseDate);
            Assert.Equal(1.1005, closing.ClosePrice);
            Assert.Null(bot.ExecutedOrders[2]);
            Assert.Null(bot.ExecutedOrders.Find(999));

            // Only the close produces a deal; it carries the position id and the account balance
            // left after it.
            Assert.Equal(0, bot.Deals.Select());
            Assert.Equal(1, bot.Deals.Count);
            Deal deal = bot.Deals.Find(bot.Deals[0].DealId);
            Assert.Equal(id, deal.PositionId);
            Assert.Equal(bot.Account.Balance, deal.Balance);
            Assert.Null(bot.Deals[1]);
            Assert.Null(bot.Deals.Find(999));
        }

        [Fact]
        public void BarsBySelectAndByShift()
        {
            // Four ticks fall in the minute that starts at Now and the one at 70 s falls in the
            // next minute, giving two M1 bars from the bids: open 1.1, high 1.3, low 0.9, close
            // 1.2, volume 4 (one per tick), then a one-tick bar closing at 1.25.
            market.PushTick(Now.AddSeconds(10), "EURUSD", 1.1, 1.1002);
            market.PushTick(Now.AddSeconds(20), "EURUSD", 1.3, 1.3002);
            market.PushTick(Now.AddSeconds(30), "EURUSD", 0.9, 0.9002);
            market.PushTick(Now.AddSeconds(40), "EURUSD", 1.2, 1.2002);
            market.PushTick(Now.AddSeconds(70), "EURUSD", 1.25, 1.2502);
            ProbeBot bot = Start();

            // Asking for 10 bars returns only the two that exist.
            Assert.Equal(0, bot.Bars.Select("EURUSD", TimeFrame.M1, 10, out Bar[] bars));
            Assert.Equal(2, bars.Length);
            Assert.Equal(Now, bars[0].Time);
            Assert.Equal(1.1, bars[0].Open);
            Assert.Equal(1.3, bars[0].High);
            Assert.Equal(0.9, bars[0].Low);
            Assert.Equal(1.2, bars[0].Close);
            Assert.Equal(4, bars[0].Volume);
            Assert.Equal(1.25, bars[1].Close);

            // Shift 1 is the older, full bar; shift 0 is the newest, whose time is Now plus one
            // minute.
            Assert.Equal(1.1, bot.Bars.Open("EURUSD", TimeFrame.M1, 1));
            Assert.Equal(1.3, bot.Bars.High("EURUSD", TimeFrame.M1, 1));
            Assert.Equal(0.9, bot.Bars.Low("EURUSD", TimeFrame.M1, 1));
            Assert.Equal(1.2, bot.Bars.Close("EURUSD", TimeFrame.M1, 1));
            Assert.Equal(4, bot.Bars.Volume("EURUSD", TimeFrame.M1, 1));
            Assert.Equal(Now, bot.Bars.Time("EURUSD", TimeFrame.M1, 1));
            Assert.Equal(Now.AddMinutes(1), bot.Bars.Time("EURUSD", TimeFrame.M1, 0));

            // An unknown symbol gives a nonzero code and an empty array, not null.
            Assert.NotEqual(0, bot.Bars.Select("NOSUCH", TimeFrame.M1, 10, out bars));
            Assert.Empty(bars);
        }
    }
}
