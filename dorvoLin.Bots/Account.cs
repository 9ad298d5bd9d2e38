namespace dorvoLin.Bots
{
	using TraderAPI;

	/// <summary>
	/// Account object class.
	/// </summary>
	public class Account
	{
		/// <summary>
		/// Account.
		/// </summary>
		private TAccount accountData;
		
		/// <summary>
		/// Gets the account identifier.
		/// </summary>
		/// <value>The account identifier.</value>
		public int AccountId {
			get {
				// Bot.Account builds this wrapper only when AccountId is not negative.
				return mAccount.AccountId;
			}
		}

		/// <summary>
		/// Gets the trade permission.
		/// </summary>
		/// <value>The trade permission.</value>
		public short TradePermission {
			get {
				// TradePermission and IsDemo are passed through as the raw short values of the
				// structure.
				return mAccount.TradePermission;
			}
		}

		/// <summary>
		/// Gets the leverage.
		/// </summary>
		/// <value>The leverage.</value>
		public int Leverage {
			get {
				return mAccount.Leverage;
			}
		}
		
		/// <summary>
		/// Gets the max orders count.
		/// </summary>
		/// <value>The max orders count.</value>
		public int MaxOrdersCount {
			get {
				return mAccount.MaxOrdersCount;
			}
		}
		
		/// <summary>
		/// Gets the sum deals.
		/// </summary>
		/// <value>The sum deals.</value>
		public double SumDeals {
			get {
				return mAccount.SumDeals;
			}
		}
		
		/// <summary>
		/// Gets the is demo.
		/// </summary>
		/// <value>The is demo.</value>
		public short IsDemo {
			get {
				return mAccount.IsDemo;
			}
		}

		/// <summary>
		/// Gets the balance.
		/// </summary>
		/// <value>The balance.</value>
		public double Balance {
			get {
				return mAccount.Balance;
			}
		}
		
		/// <summary>
		/// Gets the equity.
		/// </summary>
		/// <value>The equity.</value>
		public double Equity {
			get {
				return mAccount.Equity;
			}
		}
		
		/// <summary>
		/// Gets the free equity.
		/// </summary>
		/// <value>The free equity.</value>
		public double FreeEquity {
			get {
				return mAccount.FreeEquity;
			}
		}
		
		/// <summary>
		/// Gets the profit.
		/// </summary>
		/// <value>The profit.</value>
		public double Profit {
			get {
				return mAccount.Profit;
			}
		}

		/// <summary>
		/// Gets the margin.
		/// </summary>
		/// <value>The margin.</value>
		public double Margin {
			get {
				return mAccount.Margin;
			}
		}

		/// <summary>
		/// Gets the min lot.
		/// </summary>
		/// <value>The min lot.</value>
		public double MinLot {
			get {
				return mAccount.MinLot;
			}
		}

		/// <summary>
		/// Account property.
		/// </summary>
		/// <value>The account.</value>
		private TraderAPI.TAccount mAccount {
			get {
				return this.accountData;
			}
			set {
				this.accountData = value;
			}
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="dorvoLin.Bots.Account"/> class.
		/// </summary>
		/// <param name="value">Account structure.</param>
		public Account(TAccount value)
		{
			// The account is kept as a snapshot. Bot.Account builds a new one on every read, so a
			// kept instance does not follow later changes to balance or equity.
			this.mAccount = value;
		}
	}
}
