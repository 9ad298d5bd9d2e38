// Stand-in for the trading terminal's API (TraderAPI.dll), which the terminal hands to Bot.Init and
// which this machine lacks: the declarations that dorvoLin.Bots uses, in the forms it calls them.
// Market.cs holds the in-memory market and account behind them.
namespace TraderAPI
{
    using System;

    public enum ErrorType
    {
        Success = 0,
        Failure = 1
    }

    public struct TAccount
    {
        public int AccountId;
        public short TradePermission;
        public int Leverage;
        public int MaxOrdersCount;
        public double SumDeals;
        public short IsDemo;
        public double Balance;
        public double Equity;
        public double FreeEquity;
        public double Profit;
        public double Margin;
        public double MinLot;
    }

    public struct TBotParams
    {
        public string SymbolName;
        public string Tag;
        public int TimerValue;
    }

    public struct TQuote
    {
        public DateTime Time;
        public double Bid;
        public double Ask;
    }

    public struct TSymbol
    {
        public string SymbolName;
        public string ProfitCurrency;
        public string Description;
        public double SwapLong;
        public double SwapShort;
        public int StopLevel;
        public int Digits;
        public int GapLevel;
        public string CalculationType;
        public string MarginCurrency;
        public int ContractSize;
        public double Percentage;
        public int SymbolGroupId;
        public double Commission;
        public short TradeForbidden;
        public TQuote Quote;
        public int MarketState;
        public int Spread;
        public double Point;
    }

    public struct TSymbolGroup
    {
        public int SymbolGroupId;
        public string Name;
        public string Description;
        public string TradeMode;
    }

    public struct TPosition
    {
        public int PositionId;
        public string SymbolName;
        public int PositionType;
        public double Volume;
        public double OpenPrice;
        public DateTime OpenDate;
        public double TakeProfit;
        public double StopLoss;
        public double Swap;
        public double Margin;
        public double Commission;
        public string LabelField;
        public double Profit;
    }

    public struct TOpenPositionOperation
    {
        public string SymbolName;
        public int PositionType;
        public double Volume;
        public double TakeProfit;
        public double StopLoss;
        public int TakeProfitByPips;
        public int StopLossByPips;
        public string LabelField;
        public int PositionId;
    }

    public struct TModifyPositionOperation
    {
        public int PositionId;
        public double TakeProfit;
        public double StopLoss;
    }

    public struct TPendingOrder
    {
        public int OrderId;
        public string SymbolName;
        public int OrderType;
        public double Volume;
        public double OpenPrice;
        public DateTime OpenDate;
        public double TakeProfit;
        public double StopLoss;
        public string LabelField;
    }

    public struct TOpenPendingOrderOperation
    {
        public string SymbolName;
        public int OrderType;
        public double Volume;
        public double Price;
        public double TakeProfit;
        public double StopLoss;
        public string LabelField;
        public int OrderId;
    }

    public struct TModifyPendingOrderOperation
    {
        public int OrderId;
        public double Volume;
        public double Price;
        public double TakeProfit;
        public double StopLoss;
    }

    public struct TExecutedOrder
    {
        public int OrderId;
        public string SymbolName;
        public int OrderType;
        public double Volume;
        public double OpenPrice;
        public DateTime OpenDate;
        public double ClosePrice;
        public DateTime CloseDate;
        public double TakeProfit;
        public double StopLoss;
        public int Status;
    }

    public struct TDeal
    {
        public int DealId;
        public string SymbolName;
        public string OperationType;
        public double Volume;
        public double OpenPrice;
        public DateTime OpenDate;
        public double ClosePrice;
        public DateTime CloseDate;
        public double TakeProfit;
        public double StopLoss;
        public double Swap;
        public double Commission;
        public int TypeOfClosure;
        public int PositionId;
        public double Profit;
        public double Balance;
        public double DepositClosePrice;
        public double QuoteClosePrice;
        public double SpendBonusesCount;
    }

    public struct TBar
    {
        public double Open;
        public double High;
        public double Low;
        public double Close;
        public int Volume;
        public DateTime Time;
    }

    public interface ITraderAPI
    {
        void GetAccount(ref TAccount account);
        void GetBotParams(ref TBotParams botParams);
    }

    public interface IParameters
    {
        int Count { get; }
        object this[int index] { get; }
    }

    public interface IPositions
    {
        int Count { get; }
        ErrorType GetItem(int index, ref TPosition position);
        ErrorType GetById(int id, ref TPosition position);
        int Open(ref TOpenPositionOperation operation, ref int positionId, bool isJustCheck, bool isAsync);
        int Modify(ref TModifyPositionOperation operation, bool isJustCheck, bool isAsync);
        int Close(int positionId, double volume, bool isAsync);
        int Check(string symbolName, int positionType, double volume, double closePrice, out double margin, out double profit);
    }

    public interface IPendingOrders
    {
        int Count { get; }
        ErrorType GetItem(int index, ref TPendingOrder order);
        ErrorType GetById(int id, ref TPendingOrder order);
        int Open(ref TOpenPendingOrderOperation operation, ref int orderId, bool isJustCheck, bool isAsync);
        int Modify(ref TModifyPendingOrderOperation operation, bool isJustCheck, bool isAsync);
        int Delete(int orderId, bool isAsync);
    }

    public interface IExecutedOrders
    {
        int Count { get; }
        ErrorType GetItem(int index, ref TExecutedOrder order);
        ErrorType GetById(int id, ref TExecutedOrder order);
        int Select(bool isAsync, int timeout);
    }

    public interface IDeals
    {
        int Count { get; }
        ErrorType GetItem(int index, ref TDeal deal);
        ErrorType GetById(int id, ref TDeal deal);
        int Select(bool isAsync, int timeout);
    }

    public interface ISymbols
    {
        int Count { get; }
        ErrorType GetItem(int index, ref TSymbol symbol);
        ErrorType GetByName(string symbolName, ref TSymbol symbol);
    }

    public interface ISymbolGroups
    {
        int Count { get; }
        ErrorType GetItem(int index, ref TSymbolGroup symbolGroup);
        ErrorType GetById(int id, ref TSymbolGroup symbolGroup);
    }

    public interface IBars
    {
        int Count { get; }
        ErrorType GetItem(int index, ref TBar bar);
        int Select(string symbolName, int timeFrame, int count);
        double GetValueByType(string symbolName, int timeFrame, int shift, int valueType);
    }
}
