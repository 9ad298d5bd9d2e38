// Stand-in for the trading terminal, which this machine lacks: a console program that does the
// terminal's part with the project's own classes, and no more. It builds each bot's source with
// dorvoLin.Utils.CSharp, reads the bot with dorvoLin.Utils.Asm, starts it with Bot.Init on the
// in-memory market of stubs/TraderAPI, replays recorded ticks to it and reports the account.
// Usage: mono Terminal.exe <ticks file> <bot> [Name=value ...] [<bot> [Name=value ...] ...]
namespace Terminal
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Threading;

    using dorvoLin.Bots;
    using dorvoLin.Utils;
    using TraderAPI;

    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !TradingTerminal.IsBot(args[1]))
            {
                Console.WriteLine("Usage: mono Terminal.exe <ticks file> <bot.cs|bot.dll> [Name=value ...] [<bot> [Name=value ...] ...]");
                return 2;
            }
            WebRequest.RegisterPrefix(Telegram.Address, new Telegram());
            List<Tick> ticks = Tick.Read(args[0]);
            TradingTerminal terminal = new TradingTerminal(new Market());
            for (int i = 1; i < args.Length; i++)
            {
                int last = i;
                while (last + 1 < args.Length && !TradingTerminal.IsBot(args[last + 1]))
                    last++;
                terminal.AddBot(args[i], args.Skip(i + 1).Take(last - i).ToArray(), ticks[0].Symbol);
                i = last;
            }
            terminal.Replay(ticks);
            terminal.Report();
            return 0;
        }
    }

    /// <summary>
    /// One line of a ticks file: time, symbol, bid, ask.
    /// </summary>
    public class Tick
    {
        public DateTime Time;
        public string Symbol;
        public double Bid, Ask;

        public static List<Tick> Read(string file)
        {
            return File.ReadAllLines(file).Where(l => l.Trim() != "" && !l.StartsWith("#")).Select(l => l.Split(','))
                .Select(f => new Tick {
                    Time = DateTime.Parse(f[0], CultureInfo.InvariantCulture), Symbol = f[1].Trim(),
                    Bid = double.Parse(f[2], CultureInfo.InvariantCulture), Ask = double.Parse(f[3], CultureInfo.InvariantCulture) })
                .ToList();
        }
    }

    public class TradingTerminal
    {
        /// <summary>
        /// Setting names that fill the bot's BotParams instead of a field.
        /// </summary>
        public const string SymbolSetting = "BotParams.SymbolName", TagSetting = "BotParams.Tag", TimerSetting = "BotParams.TimerValue";

        static readonly string[] ParameterTypes = { "Int32", "Double", "String", "Boolean" };

        public readonly Market Market;
        readonly List<RunningBot> bots = new List<RunningBot>();
        bool started;

        class RunningBot
        {
            public string Name;
            public Bot Bot;
            public string[] Handlers;
            public DateTime NextTimer;
        }

        public TradingTerminal(Market market)
        {
            Market = market;
        }

        public static bool IsBot(string path)
        {
            return path.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".dll", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds a .cs bot, reads it, sets its parameters and starts it; false when it is left out.
        /// </summary>
        public bool AddBot(string path, string[] settings, string defaultSymbol)
        {
            string dll = path;
            if (path.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
            {
                // Each build gets its own name, since bots from different sources share a class name.
                dll = Path.Combine(Path.GetDirectoryName(typeof(TradingTerminal).Assembly.Location),
                    Path.GetFileNameWithoutExtension(path) + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".dll");
                string references = string.Join(";", typeof(Bot).Assembly.Location, typeof(ITraderAPI).Assembly.Location, typeof(Uri).Assembly.Location);
                string result = new CSharp().Build(path, dll, references);
                Console.WriteLine("Build " + path + ":" + Environment.NewLine + result);
                if (!result.EndsWith("Build succeeded"))
                    return LeftOut(path, "it does not build");
            }
            Asm asm = new Asm();
            asm.Load(Path.GetFullPath(dll));
            string name = asm.GetInstanceName();
            if (name == "")
                return LeftOut(path, "it holds no single Bot class");
            string[] handlers = asm.GetMethodsNames().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Console.WriteLine("Bot " + name + " from " + path + ", handlers: " + string.Join(", ", handlers));

            string text;
            Dictionary<string, string> given = settings.Select(s => s.Split(new[] { '=' }, 2)).ToDictionary(s => s[0], s => s.Length > 1 ? s[1] : "");
            TBotParams botParams = new TBotParams { SymbolName = defaultSymbol, Tag = Path.GetFileName(path) };
            if (given.TryGetValue(SymbolSetting, out text) && given.Remove(SymbolSetting))
                botParams.SymbolName = text;
            if (given.TryGetValue(TagSetting, out text) && given.Remove(TagSetting))
                botParams.Tag = text;
            if (given.TryGetValue(TimerSetting, out text) && given.Remove(TimerSetting) && !int.TryParse(text, out botParams.TimerValue))
                return LeftOut(path, TimerSetting + " " + text + " is no whole number");

            asm.GetFieldsInfo();
            List<object> values = new List<object>();
            Console.WriteLine("  name | full name | type | value | min | max");
            for (int i = 0; i < asm.GetFieldsCount(); i++)
            {
                string field = asm.GetFieldName(i), type = asm.GetFieldType(i);
                object value = asm.GetFieldValue(i);
                bool isParameter = asm.IsEnumField(i) || ParameterTypes.Contains(type);
                if (isParameter && given.TryGetValue(field, out text) && given.Remove(field))
                {
                    try
                    {
                        value = ToFieldType(text, value, type);
                    }
                    catch (Exception e)
                    {
                        return LeftOut(path, field + "=" + text + " does not convert to " + type + ": " + e.Message);
                    }
                }
                string line = "  " + field + " | " + asm.GetFieldFullName(i) + " | " + type + " | " + value + " | " + asm.GetFieldMinValue(i) + " | " + asm.GetFieldMaxValue(i);
                if (asm.IsEnumField(i))
                    line += " | " + string.Join(", ", Enumerable.Range(0, asm.GetEnumCount(i)).Select(j => asm.GetEnumName(i, j) + "=" + asm.GetEnumValue(i, j)));
                Console.WriteLine(line);
                if (isParameter)
                    values.Add(value);
            }
            if (given.Count > 0)
                return LeftOut(path, string.Join(", ", given.Keys) + " is no parameter of it");

            Bot bot = (Bot)Activator.CreateInstance(Assembly.LoadFrom(dll).GetType(name));
            bot.Init(Market.CreateTraderAPI(botParams), Market.PendingOrders, Market.Positions, Market.ExecutedOrders,
                Market.Deals, Market.SymbolGroups, Market.Symbols, Market.Bars, new Parameters(values.ToArray()));
            bots.Add(new RunningBot { Name = name + " (" + Path.GetFileName(path) + ")", Bot = bot, Handlers = handlers });
            return true;
        }

        static bool LeftOut(string path, string why)
        {
            Console.WriteLine(path + " is left out: " + why);
            return false;
        }

        static object ToFieldType(string text, object current, string type)
        {
            if (current is Enum)
            {
                object member = Enum.Parse(current.GetType(), text, true);
                if (!Enum.IsDefined(current.GetType(), member))
                    throw new FormatException("no such member");
                return member;
            }
            return Convert.ChangeType(text, Type.GetType("System." + type), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Calls the handler if the bot has it; an exception is printed and the run goes on.
        /// </summary>
        void Call(RunningBot bot, string handler)
        {
            MethodInfo method = bot.Handlers.Contains(handler) ? bot.Bot.GetType().GetMethod(handler, Type.EmptyTypes) : null;
            try
            {
                if (method != null)
                    method.Invoke(bot.Bot, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(bot.Name + " " + handler + ": " + e.InnerException);
            }
        }

        /// <summary>
        /// Pushes the tick; on the first one every bot starts. Then timers that are due fire, and
        /// the bots on the tick's symbol get OnTick.
        /// </summary>
        public void Tick(DateTime time, string symbol, double bid, double ask)
        {
            Market.PushTick(time, symbol, bid, ask);
            if (!started)
            {
                started = true;
                foreach (RunningBot bot in bots)
                {
                    bot.NextTimer = time.AddMilliseconds(bot.Bot.BotParams.TimerValue);
                    Call(bot, "OnStart");
                }
            }
            foreach (RunningBot bot in bots)
            {
                int timer = bot.Bot.BotParams.TimerValue;
                for (; timer > 0 && time >= bot.NextTimer; bot.NextTimer = bot.NextTimer.AddMilliseconds(timer))
                    Call(bot, "OnTimer");
                if (bot.Bot.BotParams.SymbolName == symbol)
                    Call(bot, "OnTick");
            }
        }

        public void Stop()
        {
            foreach (RunningBot bot in bots)
                Call(bot, "OnStop");
        }

        /// <summary>
        /// Replays the ticks at the pace of their timestamps, then stops the bots.
        /// </summary>
        public void Replay(IList<Tick> ticks)
        {
            for (int i = 0; i < ticks.Count; i++)
            {
                if (i > 0 && ticks[i].Time > ticks[i - 1].Time)
                    Thread.Sleep(ticks[i].Time - ticks[i - 1].Time);
                Tick(ticks[i].Time, ticks[i].Symbol, ticks[i].Bid, ticks[i].Ask);
            }
            Stop();
        }

        public void Report()
        {
            TAccount data = new TAccount();
            Market.CreateTraderAPI(new TBotParams()).GetAccount(ref data);
            Account account = new Account(data);
            Console.WriteLine("Account " + account.AccountId + ": balance " + account.Balance + ", equity " + account.Equity
                + ", margin " + account.Margin + ", free equity " + account.FreeEquity);
            Positions positions = new Positions(Market.Positions);
            Console.WriteLine("Open positions: " + positions.Count);
            for (int i = 0; i < positions.Count; i++)
            {
                Position p = positions[i];
                Console.WriteLine("  #" + p.PositionId + " " + p.SymbolName + " " + (PositionType)p.PositionType + " " + p.Volume + " at " + p.OpenPrice + ", profit " + p.Profit);
            }
            PendingOrders orders = new PendingOrders(Market.PendingOrders);
            Console.WriteLine("Pending orders: " + orders.Count);
            for (int i = 0; i < orders.Count; i++)
            {
                PendingOrder o = orders[i];
                Console.WriteLine("  #" + o.OrderId + " " + o.SymbolName + " " + (OrderType)o.OrderType + " " + o.Volume + " at " + o.OpenPrice);
            }
            Deals deals = new Deals(Market.Deals);
            deals.Select();
            Console.WriteLine("Deals: " + deals.Count);
            for (int i = 0; i < deals.Count; i++)
            {
                Deal d = deals[i];
                Console.WriteLine("  #" + d.DealId + " position " + d.PositionId + " " + d.SymbolName + " " + d.OperationType + " " + d.Volume
                    + ": " + d.OpenPrice + " -> " + d.ClosePrice + ", profit " + d.Profit + ", balance " + d.Balance);
            }
        }
    }
}
