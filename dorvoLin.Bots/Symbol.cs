/*
 * Wraps symbol records from the TraderAPI symbol collection in read-only objects. Symbols holds an
 * ISymbols handle, and for each index lookup or name search it fills a new TSymbol through a ref
 * call. It then returns a Symbol around that record, or null when the call fails or the returned
 * name is empty. Symbol reads every property from the stored record and adds no logic of its own.
 */
namespace dorvoLin.Bots
{
    public class Symbol
    {
        /// <summary>
        /// Record filled by the API lookup; every property below reads from it.
        /// </summary>
        TraderAPI.TSymbol mSymbol;

        public string SymbolName { get { return mSymbol.SymbolName; } }
        public string ProfitCurrency { get { return mSymbol.ProfitCurrency; } }
        public string Description { get { return mSymbol.Description; } }
        public double SwapLong { get { return mSymbol.SwapLong; } }
        public double SwapShort { get { return mSymbol.SwapShort; } }
        public int StopLevel { get { return mSymbol.StopLevel; } }
        public int Digits { get { return mSymbol.Digits; } }
        public int GapLevel { get { return mSymbol.GapLevel; } }
        public string CalculationType { get { return mSymbol.CalculationType; } }
        public string MarginCurrency { get { return mSymbol.MarginCurrency; } }
        public int ContractSize { get { return mSymbol.ContractSize; } }
        public double Percentage { get { return mSymbol.Percentage; } }
        public int SymbolGroupId { get { return mSymbol.SymbolGroupId; } }
        public double Commission { get { return mSymbol.Commission; } }
        public short TradeForbidden { get { return mSymbol.TradeForbidden; } }
        /// <summary>
        /// Quote is handed out as the API's own TQuote type, unlike the other properties, which are
        /// plain values.
        /// </summary>
        public TraderAPI.TQuote Quote { get { return mSymbol.Quote; } }
        public int MarketState { get { return mSymbol.MarketState; } }
        public int Spread { get { return mSymbol.Spread; } }
        public double Point { get { return mSymbol.Point; } }

        public Symbol(TraderAPI.TSymbol value)
        {
            mSymbol = value;
        }
    }

    public class Symbols
    {
        readonly TraderAPI.ISymbols m_APISymbols;
        /// <summary>
        /// Read from the API collection on each access rather than stored.
        /// </summary>
        public int Count { get { return m_APISymbols.Count; } }

        public Symbol this[int itemIndex]
        {
            get
            {
                // A new empty record is passed by ref so that GetItem can fill it.
                TraderAPI.TSymbol symbol = new TraderAPI.TSymbol();
                // Null comes back both for a non-success error code and for a success with an
                // empty SymbolName, so a loop over 0 to Count-1 must skip null entries.
                if (m_APISymbols.GetItem(itemIndex, ref symbol) != TraderAPI.ErrorType.Success
                    || symbol.SymbolName == "")
                    return null;
                return new Symbol(symbol);
            }
        }

        public Symbols(TraderAPI.ISymbols symbols)
        {
            m_APISymbols = symbols;
        }

        /// <summary>
        /// Same rules as the indexer, but the search is by name through GetByName. Each call builds
        /// a new wrapper, so two calls for one name give distinct objects.
        /// </summary>
        public Symbol Find(string symbolName)
        {
            TraderAPI.TSymbol symbol = new TraderAPI.TSymbol();
            if (m_APISymbols.GetByName(symbolName, ref symbol) != TraderAPI.ErrorType.Success || symbol.SymbolName == "")
                return null;
            return new Symbol(symbol);
        }
    }
}
