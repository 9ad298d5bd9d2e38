// Stand-in for the terminal's trading server: one in-memory market and account behind the
// TraderAPI interfaces, shared by every bot. It is plain: no order matching, no filling of pending
// orders, no TP/SL triggering, no swaps or commissions; every answer comes from the state that
// earlier calls and ticks left. Symbols and groups are read from symbols.csv beside this assembly.
namespace TraderAPI
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    public class Market
    {
        public const int Buy = 105, Sell = 104, BuyLimit = 100, SellStop = 103;

        /// <summary>
        /// The account's own values; GetAccount adds profit, equity, margin and the deals' volume.
        /// </summary>
        public TAccount Account = new TAccount {
            AccountId = 7, TradePermission = 1, Leverage = 100, MaxOrdersCount = 100,
            IsDemo = 1, Balance = 10000, MinLot = 0.01 };

        internal readonly List<TSymbolGroup> Groups = new List<TSymbolGroup>();
        internal readonly List<TSymbol> SymbolList = new List<TSymbol>();
        internal readonly Dictionary<string, List<TQuote>> Ticks = new Dictionary<string, List<TQuote>>();
        internal readonly List<TPosition> OpenPositions = new List<TPosition>();
        internal readonly List<TPendingOrder> Orders = new List<TPendingOrder>();
        internal readonly List<TExecutedOrder> History = new List<TExecutedOrder>();
        internal readonly List<TDeal> DealHistory = new List<TDeal>();
        internal int LastPositionId, LastOrderId;

        public readonly IPositions Positions;
        public readonly IPendingOrders PendingOrders;
        public readonly IExecutedOrders ExecutedOrders;
        public readonly IDeals Deals;
        public readonly ISymbols Symbols;
        public readonly ISymbolGroups SymbolGroups;
        public readonly IBars Bars;

        public Market() : this(Path.Combine(Path.GetDirectoryName(typeof(Market).Assembly.Location), "symbols.csv"))
        {
        }

        public Market(string symbolsFile)
        {
            foreach (string line in File.ReadAllLines(symbolsFile))
            {
                string[] f = line.Split(',');
                if (f[0] == "group")
                    Groups.Add(new TSymbolGroup { SymbolGroupId = int.Parse(f[1]), Name = f[2], Description = f[3], TradeMode = f[4] });
                if (f[0] != "symbol")
                    continue;
                int digits = int.Parse(f[4]);
                SymbolList.Add(new TSymbol {
                    SymbolName = f[1], Description = f[2], SymbolGroupId = int.Parse(f[3]), Digits = digits,
                    ContractSize = int.Parse(f[5]), ProfitCurrency = f[6], MarginCurrency = f[7], CalculationType = f[8],
                    SwapLong = Number(f[9]), SwapShort = Number(f[10]), Percentage = Number(f[11]), Commission = Number(f[12]),
                    StopLevel = int.Parse(f[13]), GapLevel = int.Parse(f[14]), TradeForbidden = short.Parse(f[15]),
                    Point = Math.Pow(10, -digits) });
                Ticks[f[1]] = new List<TQuote>();
            }
            Positions = new MarketPositions(this);
            PendingOrders = new MarketPendingOrders(this);
            ExecutedOrders = new MarketExecutedOrders(this);
            Deals = new MarketDeals(this);
            Symbols = new MarketSymbols(this);
            SymbolGroups = new MarketSymbolGroups(this);
            Bars = new MarketBars(this);
        }

        static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The API object of one bot, which gives that bot its own params.
        /// </summary>
        public ITraderAPI CreateTraderAPI(TBotParams botParams)
        {
            return new BotTraderAPI(this, botParams);
        }

        /// <summary>
        /// Sets the symbol's quote and adds the tick to its bars.
        /// </summary>
        public void PushTick(DateTime time, string symbolName, double bid, double ask)
        {
            int i = IndexOf(symbolName);
            if (i < 0)
                throw new ArgumentException("Unknown symbol " + symbolName);
            TSymbol symbol = SymbolList[i];
            symbol.Quote = new TQuote { Time = time, Bid = bid, Ask = ask };
            symbol.Spread = (int)Math.Round((ask - bid) / symbol.Point);
            SymbolList[i] = symbol;
            Ticks[symbolName].Add(symbol.Quote);
        }

        internal int IndexOf(string symbolName)
        {
            return SymbolList.FindIndex(s => s.SymbolName == symbolName);
        }

        internal static double Profit(int type, double openPrice, double closePrice, double volume, int contractSize)
        {
            return Math.Round((type == Buy ? closePrice - openPrice : openPrice - closePrice) * volume * contractSize, 2);
        }

        /// <summary>
        /// The position with its profit at the last quote and its margin.
        /// </summary>
        internal TPosition Valued(TPosition position)
        {
            TSymbol symbol = SymbolList[IndexOf(position.SymbolName)];
            double closePrice = position.PositionType == Buy ? symbol.Quote.Bid : symbol.Quote.Ask;
            position.Profit = Profit(position.PositionType, position.OpenPrice, closePrice, position.Volume, symbol.ContractSize);
            position.Margin = position.Volume * symbol.ContractSize * position.OpenPrice / Account.Leverage;
            return position;
        }

        internal void FillAccount(ref TAccount account)
        {
            account = Account;
            List<TPosition> valued = OpenPositions.Select(Valued).ToList();
            account.Profit = valued.Sum(p => p.Profit);
            account.Margin = valued.Sum(p => p.Margin);
            account.Equity = account.Balance + account.Profit;
            account.FreeEquity = account.Equity - account.Margin;
            account.SumDeals = DealHistory.Sum(d => d.Volume);
        }

        /// <summary>
        /// Records a market open (with no close price or date) or close of the position as an
        /// executed order.
        /// </summary>
        internal void RecordOrder(TPosition position, double volume, double closePrice, DateTime closeDate)
        {
            History.Add(new TExecutedOrder {
                OrderId = History.Count + 1, SymbolName = position.SymbolName, OrderType = position.PositionType,
                Volume = volume, OpenPrice = position.OpenPrice, OpenDate = position.OpenDate, ClosePrice = closePrice,
                CloseDate = closeDate, TakeProfit = position.TakeProfit, StopLoss = position.StopLoss });
        }

        /// <summary>
        /// Copies the record at index into item, or the missing record, and says which it was.
        /// </summary>
        internal static ErrorType Item<T>(IList<T> list, int index, ref T item, T missing)
        {
            bool found = index >= 0 && index < list.Count;
            item = found ? list[index] : missing;
            return found ? ErrorType.Success : ErrorType.Failure;
        }

        /// <summary>
        /// Start of the bar that holds time: the hundreds digit of the time frame is the unit
        /// (1 minute, 2 hour, 3 day, 4 week, 5 month, 6 quarter, 7 year, 8 second), the rest the
        /// count. Weeks start on Monday, as DateTime.MinValue does.
        /// </summary>
        internal static DateTime BarStart(DateTime time, int timeFrame)
        {
            int unit = timeFrame / 100, count = timeFrame % 100;
            long[] spans = { 0, TimeSpan.TicksPerMinute, TimeSpan.TicksPerHour, TimeSpan.TicksPerDay, 7 * TimeSpan.TicksPerDay, 0, 0, 0, TimeSpan.TicksPerSecond };
            int[] months = { 0, 0, 0, 0, 0, 1, 3, 12, 0 };
            if (spans[unit] > 0)
                return new DateTime(time.Ticks / (spans[unit] * count) * (spans[unit] * count));
            int span = months[unit] * count;
            int month = ((time.Year - 1) * 12 + time.Month - 1) / span * span;
            return new DateTime(month / 12 + 1, month % 12 + 1, 1);
        }

        /// <summary>
        /// The symbol's bars of the time frame, oldest first, built from its ticks' bids; a bar's
        /// volume is its number of ticks. Null for an unknown symbol or time frame.
        /// </summary>
        internal List<TBar> BuildBars(string symbolName, int timeFrame)
        {
            List<TQuote> ticks;
            int unit = timeFrame / 100;
            if (unit < 1 || unit > 8 || timeFrame % 100 < 1 || symbolName == null || !Ticks.TryGetValue(symbolName, out ticks))
                return null;
            List<TBar> bars = new List<TBar>();
            foreach (TQuote tick in ticks)
            {
                DateTime start = BarStart(tick.Time, timeFrame);
                if (bars.Count == 0 || bars[bars.Count - 1].Time != start)
                    bars.Add(new TBar { Time = start, Open = tick.Bid, High = tick.Bid, Low = tick.Bid });
                TBar bar = bars[bars.Count - 1];
                bar.High = Math.Max(bar.High, tick.Bid);
                bar.Low = Math.Min(bar.Low, tick.Bid);
                bar.Close = tick.Bid;
                bar.Volume++;
                bars[bars.Count - 1] = bar;
            }
            return bars;
        }
    }

    public class Parameters : IParameters
    {
        readonly object[] values;

        public Parameters(params object[] values)
        {
            this.values = values;
        }

        public int Count { get { return values.Length; } }

        public object this[int index] { get { return values[index]; } }
    }

    class BotTraderAPI : ITraderAPI
    {
        readonly Market market;
        readonly TBotParams botParams;

        public BotTraderAPI(Market market, TBotParams botParams)
        {
            this.market = market;
            this.botParams = botParams;
        }

        public void GetAccount(ref TAccount account)
        {
            market.FillAccount(ref account);
        }

        public void GetBotParams(ref TBotParams botParams)
        {
            botParams = this.botParams;
        }
    }

    class MarketPositions : IPositions
    {
        const int Failure = (int)ErrorType.Failure;
        readonly Market m;

        public MarketPositions(Market market)
        {
            m = market;
        }

        public int Count { get { return m.OpenPositions.Count; } }

        public ErrorType GetItem(int index, ref TPosition position)
        {
            ErrorType result = Market.Item(m.OpenPositions, index, ref position, new TPosition { PositionId = -1 });
            if (result == ErrorType.Success)
                position = m.Valued(position);
            return result;
        }

        public ErrorType GetById(int id, ref TPosition position)
        {
            return GetItem(m.OpenPositions.FindIndex(p => p.PositionId == id), ref position);
        }

        public int Open(ref TOpenPositionOperation operation, ref int positionId, bool isJustCheck, bool isAsync)
        {
            int s = m.IndexOf(operation.SymbolName);
            bool buy = operation.PositionType == Market.Buy;
            if (s < 0 || operation.Volume < m.Account.MinLot || (!buy && operation.PositionType != Market.Sell))
                return Failure;
            if (isJustCheck)
                return 0;
            TSymbol symbol = m.SymbolList[s];
            double price = buy ? symbol.Quote.Ask : symbol.Quote.Bid;
            double side = buy ? symbol.Point : -symbol.Point;
            TPosition position = new TPosition {
                PositionId = ++m.LastPositionId, SymbolName = symbol.SymbolName, PositionType = operation.PositionType,
                Volume = operation.Volume, OpenPrice = price, OpenDate = symbol.Quote.Time, LabelField = operation.LabelField,
                TakeProfit = operation.TakeProfitByPips != 0 ? Math.Round(price + operation.TakeProfitByPips * side, symbol.Digits) : operation.TakeProfit,
                StopLoss = operation.StopLossByPips != 0 ? Math.Round(price - operation.StopLossByPips * side, symbol.Digits) : operation.StopLoss };
            m.OpenPositions.Add(position);
            m.RecordOrder(position, position.Volume, 0, default(DateTime));
            positionId = position.PositionId;
            return 0;
        }

        public int Modify(ref TModifyPositionOperation operation, bool isJustCheck, bool isAsync)
        {
            int id = operation.PositionId;
            int i = m.OpenPositions.FindIndex(p => p.PositionId == id);
            if (i < 0)
                return Failure;
            if (!isJustCheck)
            {
                TPosition position = m.OpenPositions[i];
                position.TakeProfit = operation.TakeProfit;
                position.StopLoss = operation.StopLoss;
                m.OpenPositions[i] = position;
            }
            return 0;
        }

        /// <summary>
        /// A negative volume, or one of at least the position's, closes all of it.
        /// </summary>
        public int Close(int positionId, double volume, bool isAsync)
        {
            int i = m.OpenPositions.FindIndex(p => p.PositionId == positionId);
            if (i < 0)
                return Failure;
            TPosition position = m.OpenPositions[i];
            TSymbol symbol = m.SymbolList[m.IndexOf(position.SymbolName)];
            bool all = volume < 0 || volume >= position.Volume;
            double closed = all ? position.Volume : volume;
            double closePrice = position.PositionType == Market.Buy ? symbol.Quote.Bid : symbol.Quote.Ask;
            double profit = Market.Profit(position.PositionType, position.OpenPrice, closePrice, closed, symbol.ContractSize);
            m.Account.Balance += profit;
            m.DealHistory.Add(new TDeal {
                DealId = m.DealHistory.Count + 1, PositionId = positionId, SymbolName = position.SymbolName,
                OperationType = position.PositionType == Market.Buy ? "Buy" : "Sell", Volume = closed,
                OpenPrice = position.OpenPrice, OpenDate = position.OpenDate, ClosePrice = closePrice, CloseDate = symbol.Quote.Time,
                TakeProfit = position.TakeProfit, StopLoss = position.StopLoss, Profit = profit, Balance = m.Account.Balance });
            m.RecordOrder(position, closed, closePrice, symbol.Quote.Time);
            position.Volume -= closed;
            if (all)
                m.OpenPositions.RemoveAt(i);
            else
                m.OpenPositions[i] = position;
            return 0;
        }

        /// <summary>
        /// The margin that opening now would take, and the profit of closing it at closePrice.
        /// </summary>
        public int Check(string symbolName, int positionType, double volume, double closePrice, out double margin, out double profit)
        {
            margin = profit = 0;
            int s = m.IndexOf(symbolName);
            if (s < 0 || (positionType != Market.Buy && positionType != Market.Sell))
                return Failure;
            TSymbol symbol = m.SymbolList[s];
            double openPrice = positionType == Market.Buy ? symbol.Quote.Ask : symbol.Quote.Bid;
            margin = volume * symbol.ContractSize * openPrice / m.Account.Leverage;
            profit = Market.Profit(positionType, openPrice, closePrice, volume, symbol.ContractSize);
            return 0;
        }
    }

    class MarketPendingOrders : IPendingOrders
    {
        const int Failure = (int)ErrorType.Failure;
        readonly Market m;

        public MarketPendingOrders(Market market)
        {
            m = market;
        }

        public int Count { get { return m.Orders.Count; } }

        public ErrorType GetItem(int index, ref TPendingOrder order)
        {
            return Market.Item(m.Orders, index, ref order, new TPendingOrder { OrderId = -1 });
        }

        public ErrorType GetById(int id, ref TPendingOrder order)
        {
            return GetItem(m.Orders.FindIndex(o => o.OrderId == id), ref order);
        }

        public int Open(ref TOpenPendingOrderOperation operation, ref int orderId, bool isJustCheck, bool isAsync)
        {
            int s = m.IndexOf(operation.SymbolName);
            if (s < 0)
                return Failure;
            // Buys wait on the ask and sells on the bid: a limit order for a better price than that,
            // a stop order for a worse one. An order on the wrong side is refused.
            TQuote quote = m.SymbolList[s].Quote;
            double price = operation.OrderType % 2 == 0 ? quote.Ask : quote.Bid;
            bool below = operation.OrderType == Market.BuyLimit || operation.OrderType == Market.SellStop;
            if (below ? operation.Price >= price : operation.Price <= price)
                return Failure;
            if (isJustCheck)
                return 0;
            orderId = ++m.LastOrderId;
            m.Orders.Add(new TPendingOrder {
                OrderId = orderId, SymbolName = operation.SymbolName, OrderType = operation.OrderType, Volume = operation.Volume,
                OpenPrice = operation.Price, OpenDate = m.SymbolList[s].Quote.Time, TakeProfit = operation.TakeProfit,
                StopLoss = operation.StopLoss, LabelField = operation.LabelField });
            return 0;
        }

        public int Modify(ref TModifyPendingOrderOperation operation, bool isJustCheck, bool isAsync)
        {
            int id = operation.OrderId;
            int i = m.Orders.FindIndex(o => o.OrderId == id);
            if (i < 0)
                return Failure;
            if (!isJustCheck)
            {
                TPendingOrder order = m.Orders[i];
                order.Volume = operation.Volume;
                order.OpenPrice = operation.Price;
                order.TakeProfit = operation.TakeProfit;
                order.StopLoss = operation.StopLoss;
                m.Orders[i] = order;
            }
            return 0;
        }

        public int Delete(int orderId, bool isAsync)
        {
            return m.Orders.RemoveAll(o => o.OrderId == orderId) > 0 ? 0 : Failure;
        }
    }

    class MarketExecutedOrders : IExecutedOrders
    {
        readonly Market m;
        TExecutedOrder[] selected = new TExecutedOrder[0];

        public MarketExecutedOrders(Market market)
        {
            m = market;
        }

        public int Count { get { return selected.Length; } }

        public int Select(bool isAsync, int timeout)
        {
            selected = m.History.ToArray();
            return 0;
        }

        public ErrorType GetItem(int index, ref TExecutedOrder order)
        {
            return Market.Item(selected, index, ref order, new TExecutedOrder { OrderId = -1 });
        }

        public ErrorType GetById(int id, ref TExecutedOrder order)
        {
            return GetItem(Array.FindIndex(selected, o => o.OrderId == id), ref order);
        }
    }

    class MarketDeals : IDeals
    {
        readonly Market m;
        TDeal[] selected = new TDeal[0];

        public MarketDeals(Market market)
        {
            m = market;
        }

        public int Count { get { return selected.Length; } }

        public int Select(bool isAsync, int timeout)
        {
            selected = m.DealHistory.ToArray();
            return 0;
        }

        public ErrorType GetItem(int index, ref TDeal deal)
        {
            return Market.Item(selected, index, ref deal, new TDeal { DealId = -1 });
        }

        public ErrorType GetById(int id, ref TDeal deal)
        {
            return GetItem(Array.FindIndex(selected, d => d.DealId == id), ref deal);
        }
    }

    class MarketSymbols : ISymbols
    {
        readonly Market m;

        public MarketSymbols(Market market)
        {
            m = market;
        }

        public int Count { get { return m.SymbolList.Count; } }

        public ErrorType GetItem(int index, ref TSymbol symbol)
        {
            return Market.Item(m.SymbolList, index, ref symbol, new TSymbol { SymbolName = "" });
        }

        public ErrorType GetByName(string symbolName, ref TSymbol symbol)
        {
            return GetItem(m.IndexOf(symbolName), ref symbol);
        }
    }

    class MarketSymbolGroups : ISymbolGroups
    {
        readonly Market m;

        public MarketSymbolGroups(Market market)
        {
            m = market;
        }

        public int Count { get { return m.Groups.Count; } }

        public ErrorType GetItem(int index, ref TSymbolGroup symbolGroup)
        {
            return Market.Item(m.Groups, index, ref symbolGroup, new TSymbolGroup { SymbolGroupId = -1 });
        }

        public ErrorType GetById(int id, ref TSymbolGroup symbolGroup)
        {
            return GetItem(m.Groups.FindIndex(g => g.SymbolGroupId == id), ref symbolGroup);
        }
    }

    class MarketBars : IBars
    {
        readonly Market m;
        TBar[] selected = new TBar[0];

        public MarketBars(Market market)
        {
            m = market;
        }

        public int Count { get { return selected.Length; } }

        public ErrorType GetItem(int index, ref TBar bar)
        {
            return Market.Item(selected, index, ref bar, new TBar());
        }

        /// <summary>
        /// Keeps the latest count bars, oldest first.
        /// </summary>
        public int Select(string symbolName, int timeFrame, int count)
        {
            List<TBar> bars = m.BuildBars(symbolName, timeFrame);
            selected = bars == null ? new TBar[0] : bars.Skip(Math.Max(0, bars.Count - count)).ToArray();
            return bars == null ? (int)ErrorType.Failure : 0;
        }

        /// <summary>
        /// Shift 0 is the newest bar; type 0 time (OLE Automation date), 1 open, 2 high, 3 low,
        /// 4 close, 5 volume. A missing bar gives 0.
        /// </summary>
        public double GetValueByType(string symbolName, int timeFrame, int shift, int valueType)
        {
            List<TBar> bars = m.BuildBars(symbolName, timeFrame);
            if (bars == null || shift < 0 || shift >= bars.Count)
                return 0;
            TBar bar = bars[bars.Count - 1 - shift];
            double[] values = { bar.Time.ToOADate(), bar.Open, bar.High, bar.Low, bar.Close, bar.Volume };
            return valueType >= 0 && valueType < values.Length ? values[valueType] : 0;
        }
    }
}
