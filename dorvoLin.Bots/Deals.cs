namespace dorvoLin.Bots
{
	using System;
	
	using TraderAPI;

	/// <summary>
	/// Deal object class.
	/// </summary>
	public class Deal
	{
		/// <summary>
		/// Deal.
		/// </summary>
		private TDeal dealData;
		
		/// <summary>
		/// Deal id.
		/// </summary>
		public int DealId {
			get {
				return this.mDeal.DealId;
			}
		}
		
		/// <summary>
		/// Symbol name.
		/// </summary>
		public string SymbolName {
			get {
				return this.mDeal.SymbolName;
			}
		}
		
		/// <summary>
		/// Operation type.
		/// </summary>
		public string OperationType {
			get {
				return this.mDeal.OperationType;
			}
		}

		/// <summary>
		/// Volume.
		/// </summary>
		public double Volume {
			get {
				return this.mDeal.Volume;
			}
		}
		
		/// <summary>
		/// Open price.
		/// </summary>
		public double OpenPrice {
			get {
				return this.mDeal.OpenPrice;
			}
		}
		
		/// <summary>
		/// Open date.
		/// </summary>
		public DateTime OpenDate {
			get {
				return this.mDeal.OpenDate;
			}
		}
		
		/// <summary>
		/// Close price.
		/// </summary>
		public double ClosePrice {
			get {
				return this.mDeal.ClosePrice;
			}
		}
		
		/// <summary>
		/// Close date.
		/// </summary>
		public DateTime CloseDate {
			get {
				return this.mDeal.CloseDate;
			}
		}

		/// <summary>
		/// Take profit.
		/// </summary>
		public double TakeProfit {
			get {
				return this.mDeal.TakeProfit;
			}
		}
		
		/// <summary>
		/// Stop loss.
		/// </summary>
		public double StopLoss {
			get {
				return this.mDeal.StopLoss;
			}
		}
		
		/// <summary>
		/// Swap.
		/// </summary>
		public double Swap {
			get {
				return this.mDeal.Swap;
			}
		}
		
		/// <summary>
		/// Commission.
		/// </summary>
		public double Commission {
			get {
				return this.mDeal.Commission;
			}
		}

		/// <summary>
		/// Type of closure.
		/// </summary>
		public int TypeOfClosure {
			get {
				return this.mDeal.TypeOfClosure;
			}
		}
		
		/// <summary>
		/// Position id.
		/// </summary>
		public int PositionId {
			get {
				return this.mDeal.PositionId;
			}
		}
		
		/// <summary>
		/// Profit.
		/// </summary>
		public double Profit {
			get {
				return this.mDeal.Profit;
			}
		}
		
		/// <summary>
		/// Balance.
		/// </summary>
		public double Balance {
			get {
				return this.mDeal.Balance;
			}
		}

		/// <summary>
		/// Deposit close price.
		/// </summary>
		public double DepositClosePrice {
			get {
				return this.mDeal.DepositClosePrice;
			}
		}
		
		/// <summary>
		/// Quote close price.
		/// </summary>
		public double QuoteClosePrice {
			get {
				return this.mDeal.QuoteClosePrice;
			}
		}
		
		/// <summary>
		/// Spend bonus count.
		/// </summary>
		public double SpendBonusesCount {
			get {
				return this.mDeal.SpendBonusesCount;
			}
		}

		/// <summary>
		/// Deal property.
		/// </summary>
		/// <value>The deal.</value>
		private TDeal mDeal {
			get {
				return this.dealData;
			}
			set {
				this.dealData = value;
			}
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="dorvoLin.Bots.Deal"/> class.
		/// </summary>
		/// <param name="value">Deal structure.</param>
		public Deal(TDeal value)
		{
			// The deal is kept as a snapshot; its properties have no setters and do not change
			// after construction.
			this.mDeal = value;
		}
	}

	/// <summary>
	/// Deal collection object class.
	/// </summary>
	public class Deals
	{
		/// <summary>
		/// Deal API.
		/// </summary>
		private IDeals dealsApi;

		/// <summary>
		/// Deal collection.
		/// </summary>
		private IDeals APIDeals {
			get {
				return this.dealsApi;
			}
			set {
				this.dealsApi = value;
			}
		}
		
		/// <summary>
		/// Gets the count of deals.
		/// </summary>
		/// <value>The count.</value>
		public int Count {
			get {
				// Read from the wrapped API object on every call; nothing is cached here.
				return this.APIDeals.Count;
			}
		}
		
		/// <summary>
		/// Gets the deal.
		/// </summary>
		/// <param name="itemIndex">Item index.</param>
		public Deal this[int itemIndex] {
			get {
				// A fresh structure is passed so that GetItem fills it through ref.
				TDeal deal = new TDeal();
				Deal result = null;

				ErrorType error = this.APIDeals.GetItem(itemIndex, ref deal);

				// A failed lookup or a negative DealId marks no deal at that index, and the indexer
				// then returns null instead of throwing.
				if (error == ErrorType.Success && deal.DealId > -1) {
					result = new Deal(deal);
				}

				return result;
			}
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="dorvoLin.Bots.Deals"/> class.
		/// </summary>
		/// <param name="deals">Deal API.</param>
		public Deals(IDeals deals)
		{
			// The wrapper keeps only this reference, so wrappers made from the same IDeals read
			// the same data.
			this.APIDeals = deals;
		}

		/// <summary>
		/// Loads info about deal to Deals.
		/// </summary>
		/// <param name="isAsync">If set to <c>true</c> is async.</param>
		/// <param name="timeout">Timeout.</param>
		public int Select(bool isAsync = false, int timeout = 0)
		{
			// Both arguments go straight to the API; the defaults ask for a synchronous load with
			// a timeout of 0. Returns the API's result code.
			return this.APIDeals.Select(isAsync, timeout);
		}
		
		/// <summary>
		/// Finds the specified id.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public Deal Find(int id)
		{
			TDeal deal = new TDeal();
			Deal result = null;

			ErrorType error = this.APIDeals.GetById(id, ref deal);

			// As with the indexer, an id with no matching deal gives null.
			if (error == ErrorType.Success && deal.DealId > -1) {
				result = new Deal(deal);
			}

			return result;
		}
	}
}
