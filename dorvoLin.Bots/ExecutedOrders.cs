namespace dorvoLin.Bots
{
	using System;
	
	using TraderAPI;

	/// <summary>
	/// Executed order object class.
	/// </summary>
	public class ExecutedOrder
	{
		/// <summary>
		/// Executed order.
		/// </summary>
		private TExecutedOrder executedOrderData;
		
		/// <summary>
		/// Order id.
		/// </summary>
		public int OrderId {
			get {
				return this.mExecutedOrder.OrderId;
			}
		}
		
		/// <summary>
		/// Symbol name.
		/// </summary>
		public string SymbolName {
			get {
				return this.mExecutedOrder.SymbolName;
			}
		}
		
		/// <summary>
		/// Order type.
		/// </summary>
		public int OrderType {
			get {
				// Returned as the raw integer from the structure; no enum is applied here.
				return this.mExecutedOrder.OrderType;
			}
		}
		
		/// <summary>
		/// Volume.
		/// </summary>
		public double Volume {
			get {
				return this.mExecutedOrder.Volume;
			}
		}
		
		/// <summary>
		/// Open price.
		/// </summary>
		public double OpenPrice {
			get {
				return this.mExecutedOrder.OpenPrice;
			}
		}
		
		/// <summary>
		/// Open date.
		/// </summary>
		public DateTime OpenDate {
			get {
				return this.mExecutedOrder.OpenDate;
			}
		}
		
		/// <summary>
		/// Close price.
		/// </summary>
		public double ClosePrice {
			get {
				return this.mExecutedOrder.ClosePrice;
			}
		}
		
		/// <summary>
		/// Close date.
		/// </summary>
		public DateTime CloseDate {
			get {
				return this.mExecutedOrder.CloseDate;
			}
		}
		
		/// <summary>
		/// Take profit.
		/// </summary>
		public double TakeProfit {
			get {
				return this.mExecutedOrder.TakeProfit;
			}
		}
		
		/// <summary>
		/// Stop loss.
		/// </summary>
		public double StopLoss {
			get {
				return this.mExecutedOrder.StopLoss;
			}
		}
		
		/// <summary>
		/// Status.
		/// </summary>
		public int Status {
			get {
				// Status is also the raw integer from the structure, with no mapping in this
				// class.
				return this.mExecutedOrder.Status;
			}
		}

		/// <summary>
		/// Executed order property.
		/// </summary>
		/// <value>The executed order.</value>
		private TExecutedOrder mExecutedOrder {
			get {
				return this.executedOrderData;
			}
			set {
				this.executedOrderData = value;
			}
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="dorvoLin.Bots.ExecutedOrder"/> class.
		/// </summary>
		/// <param name="value">Executed order structure.</param>
		public ExecutedOrder(TExecutedOrder value)
		{
			// The order is kept as a snapshot; its properties have no setters and do not change
			// after construction.
			this.mExecutedOrder = value;
		}
	}

	/// <summary>
	/// Executed orders collection object class.
	/// </summary>
	public class ExecutedOrders
	{
		/// <summary>
		/// Executed orders API.
		/// </summary>
		private IExecutedOrders executedOrdersApi;

		/// <summary>
		/// Executed orders collection.
		/// </summary>
		private IExecutedOrders APIExecutedOrders {
			get {
				return this.executedOrdersApi;
			}
			set {
				this.executedOrdersApi = value;
			}
		}
		
		/// <summary>
		/// Gets the count of executed orders.
		/// </summary>
		public int Count {
			get {
				// Read from the wrapped API object on every call; nothing is cached here.
				return this.APIExecutedOrders.Count;
			}
		}
		
		/// <summary>
		/// Gets the executed order.
		/// </summary>
		/// <param name="itemIndex">Item index.</param>
		public ExecutedOrder this[int itemIndex] {
			get {
				// A fresh structure is passed so that GetItem fills it through ref.
				TExecutedOrder executedOrder = new TExecutedOrder();
				ExecutedOrder result = null;

				ErrorType error = this.APIExecutedOrders.GetItem(itemIndex, ref executedOrder);

				// A failed lookup or a negative OrderId marks no order at that index, and the indexer
				// then returns null instead of throwing.
				if (error == ErrorType.Success && executedOrder.OrderId > -1) {
					result = new ExecutedOrder(executedOrder);
				}

				return result;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="dorvoLin.Bots.ExecutedOrders"/> class.
		/// </summary>
		/// <param name="executedOrders">Executed orders API.</param>
		public ExecutedOrders(IExecutedOrders executedOrders)
		{
			// The wrapper keeps only this reference, so wrappers made from the same
			// IExecutedOrders read the same data.
			this.APIExecutedOrders = executedOrders;
		}

		/// <summary>
		/// Select the specified isAsync and timeout.
		/// </summary>
		/// <param name="isAsync">If set to <c>true</c> is async.</param>
		/// <param name="timeout">Timeout.</param>
		public int Select(bool isAsync = false, int timeout = 0)
		{
			// Both arguments are passed on unchanged; the defaults request a synchronous select
			// with a timeout of 0. Returns the API's result code.
			return this.APIExecutedOrders.Select(isAsync, timeout);
		}
		
		/// <summary>
		/// Finds the specified id.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public ExecutedOrder Find(int id)
		{
			TExecutedOrder executedOrder = new TExecutedOrder();
			ExecutedOrder result = null;

			ErrorType error = this.APIExecutedOrders.GetById(id, ref executedOrder);

			// As with the indexer, an id with no matching executed order gives null.
			if (error == ErrorType.Success && executedOrder.OrderId > -1) {
				result = new ExecutedOrder(executedOrder);
			}

			return result;
		}
	}

	/// <summary>
	/// Open pending order operation.
	/// </summary>
	public class OpenPendingOrderOperation
	{
		/// <summary>
		/// Gets or sets the name of the symbol.
		/// </summary>
		/// <value>The name of the symbol.</value>
		public string SymbolName { get; set; }

		/// <summary>
		/// Gets or sets the type of the order.
		/// </summary>
		/// <value>The type of the order.</value>
		public int OrderType { get; set; }

		/// <summary>
		/// Gets or sets the volume.
		/// </summary>
		/// <value>The volume.</value>
		public double Volume { get; set; }

		/// <summary>
		/// Gets or sets the price.
		/// </summary>
		/// <value>The price.</value>
		public double Price { get; set; }

		/// <summary>
		/// Gets or sets the take profit.
		/// </summary>
		/// <value>The take profit.</value>
		public double TakeProfit { get; set; }

		/// <summary>
		/// Gets or sets the stop loss.
		/// </summary>
		/// <value>The stop loss.</value>
		public double StopLoss { get; set; }

		/// <summary>
		/// Gets or sets the order identifier.
		/// </summary>
		/// <value>The order identifier.</value>
		public int OrderId { get; set; }

		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		/// <value>The label.</value>
		public string Label { get; set; }
	}

	/// <summary>
	/// Modify pending order operation.
	/// </summary>
	public class ModifyPendingOrderOperation
	{
		/// <summary>
		/// Gets or sets the order identifier.
		/// </summary>
		/// <value>The order identifier.</value>
		public int OrderId { get; set; }

		/// <summary>
		/// Gets or sets the volume.
		/// </summary>
		/// <value>The volume.</value>
		public double Volume { get; set; }

		/// <summary>
		/// Gets or sets the price.
		/// </summary>
		/// <value>The price.</value>
		public double Price { get; set; }

		/// <summary>
		/// Gets or sets the take profit.
		/// </summary>
		/// <value>The take profit.</value>
		public double TakeProfit { get; set; }

		/// <summary>
		/// Gets or sets the stop loss.
		/// </summary>
		/// <value>The stop loss.</value>
		public double StopLoss { get; set; }
	}
}
