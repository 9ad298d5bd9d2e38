/*
 * Runs bots end to end through the terminal. RunTerminal writes tick lines to a temporary CSV,
 * calls Program.Main with that file followed by bot paths and NAME=value settings, and returns the
 * console output as lines. The grid test instead drives TradingTerminal directly over a Market and
 * watches positions and orders after each tick. Expected figures such as the 10002 balance and the
 * order counts come from tracing the bots over the given prices.
 */
using System;
using System.IO;
using System.Linq;
using dorvoLin.Bots;
using Terminal;
using TraderAPI;
using Xunit;

namespace dorvoLin.Tests
{
    /// <summary>
    /// Each bot run by the stand-in terminal, on ticks that the test writes.
    /// </summary>
    public class TerminalTests
    {
        static readonly DateTime Start = new DateTime(2026, 1, 5, 10, 0, 0);

        static string[] RunTerminal(string[] ticks, params string[] bots)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(file, ticks);
            // Console.Out is swapped for a StringWriter and restored in finally, so a failing Main
            // can't leave later tests writing into this buffer.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Main is expected to return 0; its first argument is the tick file and the rest
                // are passed on as given.
                Assert.Equal(0, Program.Main(new[] { file }.Concat(bots).ToArray()));
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }

        [Fact]
        public void BalanceNotifierSendsEachNewBalanceOnce()
        {
            // Each line is time, symbol, bid, ask; the third tick repeats the second's prices and
            // the fourth moves them slightly, so the test can show that a balance is not sent
            // twice.
            string[] ticks = {
                "2026-01-05 10:00:00.000,EURUSD,1.10000,1.10010",
                "2026-01-05 10:00:00.010,EURUSD,1.10030,1.10040",
                "2026-01-05 10:00:00.020,EURUSD,1.10030,1.10040",
                "2026-01-05 10:00:00.030,EURUSD,1.10031,1.10041" };
            string[] output = RunTerminal(ticks, Repo.File("bots/GridBot/NewBot.cs"),
                Repo.File("bots/BalanceNotifier/NewBot.cs"), "CHAT_ID=42", "TOKEN=test");
            // The grid bot's buy closes on the second tick with a profit of 2.
            Assert.Equal(new[] { "Telegram to chat 42: Account Number: 7 / Balance: 10002" },
                output.Where(l => l.StartsWith("Telegram")).ToArray());
        }

        [Fact]
        public void GridBotOpensClosesAndReopensItsBuySide()
        {
            Market market = new Market();
            TradingTerminal terminal = new TradingTerminal(market);
            // With orders=4, each side gets one position and three stop orders, which gives the 2
            // positions and 6 orders after the first tick.
            Assert.True(terminal.AddBot(Repo.File("bots/GridBot/NewBot.cs"), new[] { "orders=4" }, "EURUSD"));
            Positions positions = new Positions(market.Positions);
            PendingOrders orders = new PendingOrders(market.PendingOrders);

            terminal.Tick(Start, "EURUSD", 1.10000, 1.10010);
            Assert.Equal(2, positions.Count);
            Assert.Equal(2 * (4 - 1), orders.Count);
            // The buy side's exit is its entry 1.10010 + TP 5 points.
            terminal.Tick(Start.AddSeconds(1), "EURUSD", 1.10014, 1.10024);
            Assert.Equal(2, positions.Count);
            terminal.Tick(Start.AddSeconds(2), "EURUSD", 1.10015, 1.10025);
            Assert.Equal((int)PositionType.Sell, positions[0].PositionType);
            Assert.Equal(1, positions.Count);
            Assert.Equal(3, orders.Count);
            Assert.All(Enumerable.Range(0, 3), i => Assert.Equal((int)OrderType.SellStop, orders[i].OrderType));
            // A further tick at the same prices rebuilds the buy side: a new buy at index 1 and
            // six orders again.
            terminal.Tick(Start.AddSeconds(3), "EURUSD", 1.10015, 1.10025);
            Assert.Equal((int)PositionType.Buy, positions[1].PositionType);
            Assert.Equal(6, orders.Count);

            // Stop is expected to leave no positions and no orders.
            terminal.Stop();
            Assert.Equal(0, positions.Count);
            Assert.Equal(0, orders.Count);
        }

        [Fact]
        public void ApiTestBotLogsAndCyclesAnOrderAndAPosition()
        {
            string folder = Path.GetDirectoryName(typeof(SomeBot).Assembly.Location);
            // Old logs are removed first so that text from an earlier run can't satisfy the
            // assertions.
            foreach (string log in new[] { "OnStart.txt", "OnTick.txt", "OnStop.txt" })
                File.Delete(Path.Combine(folder, log));
            // The bot trades at most every 2 s of the clock: open, modify, then delete and close.
            string[] ticks = Enumerable.Range(0, 5)
                .Select(i => Start.AddSeconds(2.1 * i).ToString("yyyy-MM-dd HH:mm:ss.fff") + ",EURUSD,1.1000" + i + ",1.1002" + i).ToArray();
            // Settings name bot fields directly, plus the nested BotParams.Tag, which OnStart
            // writes out.
            string[] output = RunTerminal(ticks, typeof(SomeBot).Assembly.Location, "intValue=60", "UserType=Friday", "BotParams.Tag=probe");

            string onStart = File.ReadAllText(Path.Combine(folder, "OnStart.txt"));
            Assert.Contains("Symbol: EURUSD", onStart);
            Assert.Contains(" AcccountId = 7", onStart);
            Assert.Contains(" Tag = probe", onStart);
            string onTick = File.ReadAllText(Path.Combine(folder, "OnTick.txt"));
            Assert.Contains("intValue = 60" + Environment.NewLine + "BoolValue = False" + Environment.NewLine + "EnumValue = Time" + Environment.NewLine + "UserType = Friday", onTick);
            string[] steps = { "OpenPendingOrder", "OpenPosition", "ModifyPendingOrder", "ModifyPosition", "DeletePendingOrder", "ClosePosition", "OpenPendingOrder", "OpenPosition" };
            // OnTick.txt is split on '\n' and only the lines that begin with a step name and a
            // colon are kept, so the eight steps must appear in exactly this order.
            Assert.Equal(steps, onTick.Split('\n').Where(l => steps.Any(s => l.StartsWith(s + ":"))).Select(l => l.Split(':')[0]).ToArray());
            Assert.Contains(" PositionId = 1" + Environment.NewLine + " Position found", onTick);
            Assert.Contains(" Label = TestOrderLabel" + Environment.NewLine + " Success, OrderId = 1", onTick);
            Assert.Contains("Success, PositionId = 1", onTick);
            Assert.Contains("DeletePendingOrder: ", File.ReadAllText(Path.Combine(folder, "OnStop.txt")));
            // Assert.Contains on the line array needs an exact whole line, so these are full lines
            // printed after the run.
            Assert.Contains("Open positions: 0", output);
            Assert.Contains("Pending orders: 0", output);
        }
    }
}
