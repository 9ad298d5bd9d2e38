namespace dorvoLin.Bots
{
	using System;
	
	using TraderAPI;

	/// <summary>
	/// Pending order object class.
	/// </summary>
	public class PendingOrder
	{
		/// <summary>
		/// Pending order.
		/// </summary>
		private TPendingOrder pendingOrderData;

		/// <summary>
		/// Order id.
		/// </summary>
		public int OrderId {
			get {
				return this.mPendingOrder.OrderId;
			}
		}
		
		/// <summary>
		/// Symbol name.
		/// </summary>
		public string SymbolName {
			get {
				return this.mPendingOrder.SymbolName;
			}
		}
		
		/// <summary>
		/// Order type.
		/// </summary>
		public int OrderType {
			get {
				return this.mPendingOrder.OrderType;
			}
		}
		
		/// <summary>
		/// Volume.
		/// </summary>
		public double Volume {
			get {
				return this.mPendingOrder.Volume;
			}
		}
		
		/// <summary>
		/// Open price.
		/// </summary>
		public double OpenPrice {
			get {
				return this.mPendingOrder.OpenPrice;
			}
		}
		
		/// <summary>
		/// Open date.
		/// </summary>
		public DateTime OpenDate {
			get {
				return this.mPendingOrder.OpenDate;
			}
		}
		
		/// <summary>
		/// Take profit.
		/// </summary>
		public double TakeProfit {
			get {
				return this.mPendingOrder.TakeProfit;
			}
		}
		
		/// <summary>
		/// Stop loss.
		/// </summary>
		public double StopLoss {
			get {
				return this.mPendingOrder.StopLoss;
			}
		}
		
		/// <summary>
		/// Label.
		/// </summary>
		public string Label {
			get {
				// The label is read from the structure's LabelField.
				return this.mPendingOrder.LabelField;
			}
		}

		/// <summary>
		/// Pending order property.
		/// </summary>
		/// <value>The pending order.</value>
		private TPendingOrder mPendingOrder {
			get {
				return this.pendingOrderData;
			}
			set {
				this.pendingOrderData = value;
			}
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="dorvoLin.Bots.PendingOrder"/> class.
		/// </summary>
		/// <param name="value">Pending order structure.</param>
		public PendingOrder(TPendingOrder value)
		{
			// The order is kept as a snapshot; its properties have no setters and do not change
			// after construction.
			this.mPendingOrder = value;
		}
	}

	/// <summary>
	/// Pending orders collection object class.
	/// </summary>
	public class PendingOrders
	{
		/// <summary>
		/// Pending orders API.
		/// </summary>
		private IPendingOrders pendingOrdersApi;

		/// <summary>
		/// Pending orders collection.
		/// </summary>
		private IPendingOrders APIPendingOrders {
			get {
				return this.pendingOrdersApi;
			}
			set {
				this.pendingOrdersApi = value;
			}
		}
		
		/// <summary>
		/// Gets the count of orders.
		/// </summary>
		public int Count {
			get {
				// Read from the wrapped API object on every call; nothing is cached here.
				return this.APIPendingOrders.Count;
			}
		}
		
		/// <summary>
		/// Gets the pending order.
		/// </summary>
		/// <param name="itemIndex">Item index.</param>
		public PendingOrder this[int itemIndex] {
			get {
				TPendingOrder pendingOrder = new TPendingOrder();
				PendingOrder result = null;

				ErrorType error = this.APIPendingOrders.GetItem(itemIndex, ref pendingOrder);

				// A failed lookup or a negative OrderId marks no order at that index, and the indexer
				// then returns null.
				if (error == ErrorType.Success && pendingOrder.OrderId > -1) {
					result = new PendingOrder(pendingOrder);
				}

				return result;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="dorvoLin.Bots.PendingOrders"/> class.
		/// </summary>
		/// <param name="pendingOrders">Pending orders API.</param>
		public PendingOrders(IPendingOrders pendingOrders)
		{
			this.APIPendingOrders = pendingOrders;
		}

		/// <summary>
		/// Finds the specified id.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public PendingOrder Find(int id)
		{
			TPendingOrder pendingOrder = new TPendingOrder();
			PendingOrder result = null;

			ErrorType error = this.APIPendingOrders.GetById(id, ref pendingOrder);

			// An id with no matching pending order gives null.
			if (error == ErrorType.Success && pendingOrder.OrderId > -1) {
				result = new PendingOrder(pendingOrder);
			}

			return result;
		}

		/// <summary>
		/// Open the specified operation, isJustCheck and isAsync.
		/// </summary>
		/// <param name="operation">Operation.</param>
		/// <param name="isJustCheck">If set to <c>true</c> is just check.</param>
		/// <param name="isAsync">If set to <c>true</c> is async.</param>
		public int Open(ref OpenPendingOrderOperation operation, bool isJustCheck = false, bool isAsync = false)
		{
			// Starts at -1 so that this value remains if the API does not write an id.
			int orderId = -1;
			// Every field of the operation is copied, including OrderId as the caller set it.
			TOpenPendingOrderOperation op = new TOpenPendingOrderOperation() {
				SymbolName = operation.SymbolName,
				OrderType = operation.OrderType,
				Volume = operation.Volume,
				Price = operation.Price,
				TakeProfit = operation.TakeProfit,
				StopLoss = operation.StopLoss,
				LabelField = operation.Label,
				OrderId = operation.OrderId
			};

			// isJustCheck and isAsync are passed through unchanged.
			int result = this.APIPendingOrders.Open(ref op, ref orderId, isJustCheck, isAsync);

			// The id is written back even when the result is non-zero. It stays -1 unless the API
			// wrote an id.
			operation.OrderId = orderId;

			return result;
		}

		/// <summary>
		/// Open the specified symbolName, orderType, volume, price, takeProfit, stopLoss, label, orderId, isJustCheck and isAsync.
		/// </summary>
		/// <param name="symbolName">Symbol name.</param>
		/// <param name="orderType">Type of order.</param>
		/// <param name="volume">Volume.</param>
		/// <param name="price">Price.</param>
		/// <param name="takeProfit">Take profit.</param>
		/// <param name="stopLoss">Stop loss.</param>
		/// <param name="label">Label.</param>
		/// <param name="orderId">Order identifier.</param>
		/// <param name="isJustCheck">If set to <c>true</c> is just check.</param>
		/// <param name="isAsync">If set to <c>true</c> is async.</param>
		public int Open(string symbolName, OrderType orderType, double volume, double price, double takeProfit,
			double stopLoss, string label, out int orderId, bool isJustCheck = false, bool isAsync = false)
		{
			// An out parameter must be assigned before it can be read. The value stays -1 unless
			// the API writes an id.
			orderId = -1;

			// The OrderType enum is sent as its integer value, and OrderId carries the -1 set
			// above.
			TOpenPendingOrderOperation op = new TOpenPendingOrderOperation() {
				SymbolName = symbolName,
				OrderType = (int)orderType,
				Volume = volume,
				Price = price,
				TakeProfit = takeProfit,
				StopLoss = stopLoss,
				LabelField = label,
				OrderId = orderId
			};

			// orderId is filled through ref by this call; the value returned is the API's result
			// code.
			return this.APIPendingOrders.Open(ref op, ref orderId, isJustCheck, isAsync);
		}

		/// <summary>
		/// Modify the specified operation, isJustCheck and isAsync.
		/// </summary>
		/// <param name="operation">Operation.</param>
		/// <param name="isJustCheck">If set to <c>true</c> is just check.</param>
		/// <param name="isAsync">If set to <c>true</c> is async.</param>
		public int Modify(ref ModifyPendingOrderOperation operation, bool isJustCheck = false, bool isAsync = false)
		{
			// All five fields are sent as given; nothing here fills in values from the existing
			// order.
			TModifyPendingOrderOperation op = new TModifyPendingOrderOperation() {
				OrderId = operation.OrderId,
				Price = operation.Price,
				StopLoss = operation.StopLoss,
				TakeProfit = operation.TakeProfit,
				Volume = operation.Volume
			};

			return this.APIPendingOrders.Modify(ref op, isJustCheck, isAsync);
		}

		/// <summary>
		/// Modify the specified orderId, volume, price, takeProfit, stopLoss, isJustCheck and isAsync.
		/// </summary>
		/// <param name="orderId">Order identifier.</param>
		/// <param name="volume">Volume.</param>
		/// <param name="price">Price.</param>
		/// <param name="takeProfit">Take profit.</param>
		/// <param name="stopLoss">Stop loss.</param>
		/// <param name="isJustCheck">If set to <c>true</c> is just check.</param>
		/// <param name="isAsync">If set to <c>true</c> is async.</param>
		public int Modify(int orderId, double volume, double price, double takeProfit, double stopLoss, bool isJustCheck = false, bool isAsync = false)
		{
			TModifyPendingOrderOperation op = new TModifyPendingOrderOperation() {
				OrderId = orderId,
				Price = price,
				StopLoss = stopLoss,
				TakeProfit = takeProfit,
				Volume = volume
			};

			return this.APIPendingOrders.Modify(ref op, isJustCheck, isAsync);
		}

		/// <summary>
		/// Delete the specified id and isAsync.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="isAsync">If set to <c>true</c> is async.</param>
		public int Delete(int id, bool isAsync = false)
		{
			// Delete takes only the id and the async flag, so there is no check-only mode here.
			return this.APIPendingOrders.Delete(id, isAsync);
		}
	}
}
