namespace dorvoLin.Bots
{
	using System;
	using System.Runtime.InteropServices;
	using System.Reflection;
	
	using TraderAPI;

	/// <summary>
	/// Bot class.
	/// </summary>
	[ComVisible(true)]
	public class Bot
	{
		/// <summary>
		/// Trader API.
		/// </summary>
		private ITraderAPI TraderAPI;
		
		/// <summary>
		/// Pending orders API.
		/// </summary>
		private IPendingOrders APIPendingOrders;
		
		/// <summary>
		/// Position API.
		/// </summary>
		private IPositions APIPositions;
		
		/// <summary>
		/// Executed orders API.
		/// </summary>
		private IExecutedOrders APIExecutedOrders;
		
		/// <summary>
		/// Deals API.
		/// </summary>
		private IDeals APIDeals;
		
		/// <summary>
		/// Symbol groups API.
		/// </summary>
		private ISymbolGroups APISymbolGroups;
		
		/// <summary>
		/// Symbols API.
		/// </summary>
		private ISymbols APISymbols;
		
		/// <summary>
		/// Bars API.
		/// </summary>
		private IBars APIBars;

		/// <summary>
		/// Bot params.
		/// </summary>
		public TBotParams BotParams { get; set; }
		
		/// <summary>
		/// Gets the account.
		/// </summary>
		public Account Account {
			get {
				Account result = null;
				TAccount acc = new TAccount();

				this.TraderAPI.GetAccount(ref acc);

				// A negative AccountId means no account was returned, so the property yields null
				// and callers must check for it.
				if (acc.AccountId > -1)
					result = new Account(acc);

				return result;
			}
		}
		
		/// <summary>
		/// Gets the symbol.
		/// </summary>
		public Symbol Symbol {
			get {
				// Relies on Init having loaded BotParams; the lookup runs again on every read.
				return this.Symbols.Find(this.BotParams.SymbolName);
			}
		}
		
		/// <summary>
		/// Gets the pending orders.
		/// </summary>
		public PendingOrders PendingOrders {
			get {
				// Each read builds a new wrapper around the same API object. The wrappers hold
				// only that reference, so keeping one is the same as reading the property again.
				return new PendingOrders(this.APIPendingOrders);
			}
		}
		
		/// <summary>
		/// Gets the positions.
		/// </summary>
		public Positions Positions {
			get {
				return new Positions(this.APIPositions);
			}
		}
		
		/// <summary>
		/// Gets the executed orders.
		/// </summary>
		public ExecutedOrders ExecutedOrders {
			get {
				return new ExecutedOrders(this.APIExecutedOrders);
			}
		}
		
		/// <summary>
		/// Gets the deals.
		/// </summary>
		public Deals Deals {
			get {
				return new Deals(this.APIDeals);
			}
		}
		
		/// <summary>
		/// Gets the symbol groups.
		/// </summary>
		public SymbolGroups SymbolGroups {
			get {
				return new SymbolGroups(this.APISymbolGroups);
			}
		}
		
		/// <summary>
		/// Gets the symbols.
		/// </summary>
		public Symbols Symbols {
			get {
				return new Symbols(this.APISymbols);
			}
		}
		
		/// <summary>
		/// Gets the bars.
		/// </summary>
		public Bars Bars {
			get {
				return new Bars(this.APIBars);
			}
		}

		/// <summary>
		/// Init the specified traderAPI, positions, symbolGroups and symbols.
		/// </summary>
		/// <param name="traderAPI">Trader API.</param>
		/// <param name="pendingOrders">Pending orders API.</param>
		/// <param name="positions">Positions API.</param>
		/// <param name="executedOrders">Executed orders API.</param>
		/// <param name="deals">Deals API.</param>
		/// <param name="symbolGroups">Symbol group API.</param>
		/// <param name="symbols">Symbols API.</param>
		/// <param name="bar">Bars API.</param>
		/// <param name="parameters">Parameters API.</param>
		public void Init(ITraderAPI traderAPI, IPendingOrders pendingOrders, IPositions positions,
			IExecutedOrders executedOrders, IDeals deals, ISymbolGroups symbolGroups,
			ISymbols symbols, IBars bar, IParameters parameters)
		{
			TBotParams botParams = new TBotParams();

			// The API references must be stored before GetBotParams is called below, because that
			// call goes through this.TraderAPI.
			this.TraderAPI = traderAPI;
			this.APIPendingOrders = pendingOrders;
			this.APIPositions = positions;
			this.APIExecutedOrders = executedOrders;
			this.APIDeals = deals;
			this.APISymbolGroups = symbolGroups;
			this.APISymbols = symbols;
			this.APIBars = bar;

			this.TraderAPI.GetBotParams(ref botParams);
			this.BotParams = botParams;

			// With no parameters, the strategy fields keep their declared values.
			if (parameters.Count > 0)
			{
				Type type = this.GetType();
				// GetType returns the runtime type, so the public fields of the derived strategy
				// class are included.
				FieldInfo[] fields = type.GetFields();
				// Values are matched to fields by position, not by name: i counts only the fields
				// that take a value, and j walks all fields. With public fields int A, object B,
				// double C, parameters[0] goes to A and parameters[1] to C.
				for (int i = 0, j = 0; j < fields.Length; j++)
				{
					// Only enums and fields whose type name is Int32, Double, String or Boolean
					// take a parameter. Other fields are skipped without using one.
					if (fields[j].FieldType.IsEnum || fields[j].FieldType.Name == "Int32" || fields[j].FieldType.Name == "Double" || fields[j].FieldType.Name == "String" || fields[j].FieldType.Name == "Boolean")
					{
						// parameters must hold at least as many entries as there are eligible
						// fields, in the same order.
						fields[j].SetValue(this, parameters[i]);
						i++;
					}
				}
			}
		}
	}
}
