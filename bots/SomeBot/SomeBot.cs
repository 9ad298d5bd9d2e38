/*
 * A trading bot that calls the order and position APIs and appends the outcome of each call to
 * text files in the assembly's folder. OnStart writes a snapshot of parameters, symbol, account,
 * bot settings, trade history and a margin check. OnTick logs the quote and recent bars on every
 * call. Then, when at least two seconds have passed, it drives two cycles, one for pending orders
 * and one for positions, which open, modify and then remove on successive passes. The flags
 * mOrdModify and mPosModify carry each cycle's step from one tick to the next, and OnStop removes
 * whatever is still open.
 */
using System;
using System.IO;
using System.Reflection;
using TraderAPI;

namespace dorvoLin.Bots
{
	/// <summary>
	/// Symbol, Positions, PendingOrders, Bars, Account, BotParams, Deals, ExecutedOrders and
	/// Symbols are not declared here and are reached through the Bot base.
	/// </summary>
	public class SomeBot : Bot
	{
		/// <summary>
		/// The Parameter attributes give each field a label, and the numeric ones also give a
		/// MinValue and MaxValue range; the initializers are the starting values that OnStart logs.
		/// </summary>
		[Parameter("My string value")]
		public string StrValue = "asd";

		[Parameter("My Float value", MinValue = 0.0, MaxValue = 1.0)]
		public double FloatValue = 0.5;

		[Parameter("My integer value", MinValue = 50, MaxValue = 100)]
		public int intValue = 80;

		/// <summary>
		/// BoolValue, EnumValue and UserType have no Parameter attribute; BoolValue starts false,
		/// and EnumValue, typed as System.ValueType, starts null, which string concatenation in
		/// OnStart prints as empty.
		/// </summary>
		public bool BoolValue;

		public ValueType EnumValue;

		public DayOfWeek UserType = DayOfWeek.Tuesday;

		/// <summary>
		/// Three log files sit beside the assembly: actions taken during ticks, start-time
		/// snapshots and the stop summary. OnStart also writes its parameter dump to this tick log.
		/// </summary>
		private string mOnTickLog = AssemblyPath + "OnTick.txt";

		private string mOnStartLog = AssemblyPath + "OnStart.txt";

		private string mOnStopLog = AssemblyPath + "OnStop.txt";

		/// <summary>
		/// Step flag for the pending-order cycle: cleared when an order is opened, set once the
		/// orders have been modified, so the next throttled pass deletes them instead of modifying
		/// them again.
		/// </summary>
		private bool mOrdModify;

		/// <summary>
		/// Step flag for the position cycle, with the same open, modify, close pattern as
		/// mOrdModify.
		/// </summary>
		private bool mPosModify;

		/// <summary>
		/// Time of the last throttled pass; it is set when the bot object is constructed, so OnTick
		/// does no order or position work until two seconds after that.
		/// </summary>
		private DateTime TickTime = DateTime.Now;

		/// <summary>
		/// Recomputed on each access; the trailing separator lets a file name be appended directly,
		/// so a folder path P becomes P, then the separator, then OnTick.txt.
		/// </summary>
		private static string AssemblyPath
		{
			get
			{
				return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
			}
		}

		/// <summary>
		/// Opens a 0.1 Buy labelled TestPosLabel, with zero for the four numeric arguments after
		/// the volume. On success, the logged OpenDate and OpenPrice are the current quote's Time
		/// and Ask at logging time, not values read back from the position, and a Find on the
		/// returned id records whether the position is already visible. A nonzero return is logged
		/// as the server code.
		/// </summary>
		private void OpenPosition()
		{
			int positionId;
			int iRetCode = Positions.Open(Symbol.SymbolName, PositionType.Buy, 0.1, 0, 0, 0, 0, "TestPosLabel", out positionId, false, false);
			string str = "OpenPosition: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff");
			if (iRetCode == 0)
			{
				str = str + Environment.NewLine + " Symbol = " + Symbol.SymbolName + Environment.NewLine + " PositionType = " + PositionType.Buy.ToString() + Environment.NewLine + " OpenDate = " + Symbol.Quote.Time.ToString("dd.MM.yyyy HH:mm:ss:fff") + Environment.NewLine + " OpenPrice = " + Symbol.Quote.Ask.ToString() + Environment.NewLine + " Label = TestPosLabel" + Environment.NewLine + " TakeProfit = 0" + Environment.NewLine + " StopLoss = 0" + Environment.NewLine + " PositionId = " + positionId.ToString() + Environment.NewLine;
				if (Positions.Find(positionId) != null)
				{
					str += " Position found" + Environment.NewLine;
				}
			}
			else
			{
				str = str + " Failed, ServerErrorCode = " + iRetCode + Environment.NewLine;
			}
			using StreamWriter streamWriter = new StreamWriter(mOnTickLog, append: true);
			// The writer is a using declaration, so it is disposed at the end of the method and
			// the file is not held open between calls.
			streamWriter.WriteLine(str);
		}

		/// <summary>
		/// Sets TP and SL 4000 points above and below the position's open price, each rounded to
		/// Symbol.Digits. With Digits = 5 and OpenPrice 1.10000 the step is 4000 / 10^5 = 0.04,
		/// which gives TP 1.14000 and SL 1.06000. Commission, Margin, Profit and the other logged
		/// fields come from the Position object found before the Modify call, while TP and SL are
		/// the requested values.
		/// </summary>
		private void ModifyPosition(int positionId)
		{
			string str = "ModifyPosition: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff");
			Position position = Positions.Find(positionId);
			if (position != null)
			{
				double dPointTakeProfit = Math.Round(position.OpenPrice + 4000.0 / Math.Pow(10.0, Symbol.Digits), Symbol.Digits);
				double dPointStopLoss = Math.Round(position.OpenPrice - 4000.0 / Math.Pow(10.0, Symbol.Digits), Symbol.Digits);
				int iRetCode = Positions.Modify(position.PositionId, dPointTakeProfit, dPointStopLoss, false, false);
				if (iRetCode == 0)
				{
					str = str + Environment.NewLine + " Symbol = " + Symbol.SymbolName + Environment.NewLine + " Commission = " + position.Commission.ToString() + Environment.NewLine + " Margin = " + position.Margin.ToString() + Environment.NewLine + " OpenDate = " + position.OpenDate.ToString("dd.MM.yyyy HH:mm:ss:fff") + Environment.NewLine + " OpenPrice = " + position.OpenPrice.ToString() + Environment.NewLine + " Label = " + position.Label + Environment.NewLine + " TakeProfit = " + dPointTakeProfit.ToString() + Environment.NewLine + " StopLoss = " + dPointStopLoss.ToString() + Environment.NewLine + " Swap = " + position.Swap.ToString() + Environment.NewLine + " PositionId = " + position.PositionId.ToString() + Environment.NewLine + " PositionType = " + position.PositionType.ToString() + Environment.NewLine + " Profit = " + position.Profit.ToString() + Environment.NewLine;
				}
				else
				{
					str = str + " Failed, ServerErrorCode = " + iRetCode + Environment.NewLine;
				}
			}
			else
			{
				str = str + " Position not found " + Environment.NewLine;
			}
			using StreamWriter streamWriter = new StreamWriter(mOnTickLog, append: true);
			streamWriter.WriteLine(str);
		}

		/// <summary>
		/// Logs the position's fields first and then requests the close, so the log holds the
		/// values from before the close. The volume argument appears only in the log; Close always
		/// receives -1.0 in that slot.
		/// </summary>
		private void ClosePosition(int positionId, double volume)
		{
			string str = "ClosePosition: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff");
			Position position = Positions.Find(positionId);
			if (position != null)
			{
				str = str + Environment.NewLine + " PositionId = " + position.PositionId.ToString() + Environment.NewLine + " Volume = " + volume.ToString() + Environment.NewLine + " Symbol = " + Symbol.SymbolName + Environment.NewLine + " Commission = " + position.Commission.ToString() + Environment.NewLine + " Margin = " + position.Margin.ToString() + Environment.NewLine + " OpenDate = " + position.OpenDate.ToString("dd.MM.yyyy HH:mm:ss:fff") + Environment.NewLine + " OpenPrice = " + position.OpenPrice.ToString() + Environment.NewLine + " Label = " + position.Label + Environment.NewLine + " TakeProfit = " + position.TakeProfit.ToString() + Environment.NewLine + " StopLoss = " + position.StopLoss.ToString() + Environment.NewLine + " Swap = " + position.Swap.ToString() + Environment.NewLine + " PositionType = " + position.PositionType.ToString() + Environment.NewLine + " Profit = " + position.Profit.ToString() + Environment.NewLine;
				int iRetCode = Positions.Close(positionId, -1.0, false);
				if (iRetCode == 0)
				{
					str = str + " Success, PositionId = " + positionId.ToString() + Environment.NewLine;
				}
				else
				{
					str = str + " Failed, ServerErrorCode = " + iRetCode + Environment.NewLine;
				}
			}
			else
			{
				str = str + " Position not found " + Environment.NewLine;
			}
			using StreamWriter streamWriter = new StreamWriter(mOnTickLog, append: true);
			streamWriter.WriteLine(str);
		}

		/// <summary>
		/// Places a 0.5-lot BuyLimit labelled TestOrderLabel and, on success, uses Find on the
		/// returned order id to record whether the order is already visible.
		/// </summary>
		private void OpenPendingOrder()
		{
			int orderId;
			string str = "OpenPendingOrder: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff");
			// The order price is Ask - 4000 points, and TP and SL are a further 4000 points either
			// side of it. With Digits = 5 and Ask 1.10000 this gives open 1.06000, TP 1.10000 and
			// SL 1.02000.
			double dPointOpenPrice = Math.Round(Symbol.Quote.Ask - 4000.0 / Math.Pow(10.0, Symbol.Digits), Symbol.Digits);
			double dPointTakeProfit = Math.Round(dPointOpenPrice + 4000.0 / Math.Pow(10.0, Symbol.Digits), Symbol.Digits);
			double dPointStopLoss = Math.Round(dPointOpenPrice - 4000.0 / Math.Pow(10.0, Symbol.Digits), Symbol.Digits);
			// A BuyLimit waits below the current Ask, so it is placed there. Whether the server
			// accepts it shows up only in iRetCode, which is logged.
			int iRetCode = PendingOrders.Open(Symbol.SymbolName, OrderType.BuyLimit, 0.5, dPointOpenPrice, dPointTakeProfit, dPointStopLoss, "TestOrderLabel", out orderId, false, false);
			if (iRetCode == 0)
			{
				str = str + Environment.NewLine + " Symbol = " + Symbol.SymbolName + Environment.NewLine + " Value = 0.5" + Environment.NewLine + " OrderType = " + OrderType.BuyLimit.ToString() + Environment.NewLine + " OpenPrice = " + dPointOpenPrice.ToString() + Environment.NewLine + " StopLoss = " + dPointStopLoss.ToString() + Environment.NewLine + " TakeProfit = " + dPointTakeProfit.ToString() + Environment.NewLine + " Label = TestOrderLabel" + Environment.NewLine + " OrderId = " + orderId.ToString() + Environment.NewLine;
				if (PendingOrders.Find(orderId) != null)
				{
					str += " PendingOrder found" + Environment.NewLine;
				}
			}
			else
			{
				str = str + " Failed, ServerErrorCode = " + iRetCode + Environment.NewLine;
			}
			using StreamWriter streamWriter = new StreamWriter(mOnTickLog, append: true);
			streamWriter.WriteLine(str);
		}

		/// <summary>
		/// Lowers the volume to 0.3 and shifts the order: the open price and TP each move 1000
		/// points lower and the SL moves 1000 points higher. Starting from open 1.06000, TP 1.10000
		/// and SL 1.02000 with Digits = 5 (step 0.01), the request is open 1.05000, TP 1.09000 and
		/// SL 1.03000. The TP gap stays at 4000 points and the SL gap narrows to 2000.
		/// </summary>
		private void ModifyPendingOrder(int orderId)
		{
			string str = "ModifyPendingOrder: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff");
			PendingOrder pendingOrder = PendingOrders.Find(orderId);
			if (pendingOrder != null)
			{
				double dVolume = 0.3;
				double dPointOpenPrice = Math.Round(pendingOrder.OpenPrice - 1000.0 / Math.Pow(10.0, Symbol.Digits), Symbol.Digits);
				double dPointTakeProfit = Math.Round(pendingOrder.TakeProfit - 1000.0 / Math.Pow(10.0, Symbol.Digits), Symbol.Digits);
				double dPointStopLoss = Math.Round(pendingOrder.StopLoss + 1000.0 / Math.Pow(10.0, Symbol.Digits), Symbol.Digits);
				int iRetCode = PendingOrders.Modify(orderId, dVolume, dPointOpenPrice, dPointTakeProfit, dPointStopLoss, false, false);
				if (iRetCode == 0)
				{
					// Value shows the requested 0.3, while OpenPrice, OpenDate, StopLoss and
					// TakeProfit are read from the object fetched before Modify was called.
					str = str + Environment.NewLine + " Symbol = " + pendingOrder.SymbolName + Environment.NewLine + " Value = " + dVolume.ToString() + Environment.NewLine + " OpenPrice = " + pendingOrder.OpenPrice.ToString() + Environment.NewLine + " Opendate = " + pendingOrder.OpenDate.ToString() + Environment.NewLine + " StopLoss = " + pendingOrder.StopLoss.ToString() + Environment.NewLine + " TakeProfit = " + pendingOrder.TakeProfit.ToString() + Environment.NewLine + " OrderId = " + pendingOrder.OrderId.ToString() + Environment.NewLine + " Label = " + pendingOrder.Label + Environment.NewLine;
				}
				else
				{
					str = str + " Failed, ServerErrorCode = " + iRetCode + Environment.NewLine;
				}
			}
			else
			{
				str = str + " PendingOrder not found " + Environment.NewLine;
			}
			using StreamWriter streamWriter = new StreamWriter(mOnTickLog, append: true);
			streamWriter.WriteLine(str);
		}

		/// <summary>
		/// Captures the order's fields before Delete so the log describes the order being removed,
		/// then adds either a success line with the id or the server code.
		/// </summary>
		private void DeletePendingOrder(int orderId)
		{
			string str = "DeletePendingOrder: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff");
			PendingOrder pendingOrder = PendingOrders.Find(orderId);
			if (pendingOrder != null)
			{
				str = str + Environment.NewLine + " Symbol = " + pendingOrder.SymbolName + Environment.NewLine + " Value = " + pendingOrder.Volume.ToString() + Environment.NewLine + " OpenPrice = " + pendingOrder.OpenPrice.ToString() + Environment.NewLine + " Opendate = " + pendingOrder.OpenDate.ToString() + Environment.NewLine + " StopLoss = " + pendingOrder.StopLoss.ToString() + Environment.NewLine + " TakeProfit = " + pendingOrder.TakeProfit.ToString() + Environment.NewLine + " OrderId = " + pendingOrder.OrderId.ToString() + Environment.NewLine + " Label = " + pendingOrder.Label + Environment.NewLine;
				int iRetCode = PendingOrders.Delete(orderId, false);
				if (iRetCode == 0)
				{
					str = str + " Success, OrderId = " + orderId.ToString() + Environment.NewLine;
				}
				else
				{
					str = str + " Failed, ServerErrorCode = " + iRetCode + Environment.NewLine;
				}
			}
			else
			{
				str = str + " PendingOrder not found " + Environment.NewLine;
			}
			using StreamWriter streamWriter = new StreamWriter(mOnTickLog, append: true);
			streamWriter.WriteLine(str);
		}

		/// <summary>
		/// Writes one line per call: a timestamp followed by the symbol name, quote time, Bid and
		/// Ask. When Symbol is null, only the timestamp is written.
		/// </summary>
		private void GetSymbol()
		{
			string str = "";
			if (Symbol != null)
			{
				str = " " + Symbol.SymbolName + " DateTime = " + Symbol.Quote.Time.ToString("dd.MM.yyyy HH:mm:ss:fff") + ", Bid = " + Symbol.Quote.Bid.ToString() + ", Ask = " + Symbol.Quote.Ask.ToString() + Environment.NewLine;
			}
			using StreamWriter streamWriter = new StreamWriter(mOnTickLog, append: true);
			streamWriter.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + str);
		}

		/// <summary>
		/// Requests 10 M1 bars and, on success, writes each bar's time, open, high, low, close and
		/// volume as one comma-separated line; bars is read only when Select returns 0.
		/// </summary>
		public void GetBars()
		{
			string str = "";
			Bar[] bars = null;
			int iRetCode = Bars.Select(Symbol.SymbolName, TimeFrame.M1, 10, out bars);
			if (iRetCode == 0)
			{
				str = "Bars: " + bars.Length + Environment.NewLine;
				for (int i = 0; i < bars.Length; i++)
				{
					str = str + bars[i].Time.ToString() + ", " + bars[i].Open.ToString() + ", " + bars[i].High.ToString() + ", " + bars[i].Low.ToString() + ", " + bars[i].Close.ToString() + ", " + bars[i].Volume.ToString() + ", " + Environment.NewLine;
				}
			}
			// Each index-based lookup for bar 2 goes through its own Bars call and does not read
			// bars, so it is logged even when Select failed.
			str = str + " Open[2]: " + Bars.Open(Symbol.SymbolName, TimeFrame.M1, 2) + Environment.NewLine + " Time[2]: " + Bars.Time(Symbol.SymbolName, TimeFrame.M1, 2) + Environment.NewLine + " Volume[2]: " + Bars.Volume(Symbol.SymbolName, TimeFrame.M1, 2) + Environment.NewLine;
			using StreamWriter streamWriter = new StreamWriter(mOnTickLog, append: true);
			streamWriter.WriteLine(str);
		}

		/// <summary>
		/// GetSymbol and GetBars run on every call, before the throttle. The rest runs only when at
		/// least 2000 ms have passed since TickTime. With ticks 0.5 s apart after a pass, the ticks
		/// at 0.5, 1.0 and 1.5 s return early, and the one at 2.0 s passes because 2000 is not
		/// below 2000.
		/// </summary>
		public void OnTick()
		{
			GetSymbol();
			GetBars();
			if ((DateTime.Now - TickTime).TotalMilliseconds < 2000.0)
			{
				return;
			}
			TickTime = DateTime.Now;
			string str = "PendingOrders.Count = " + PendingOrders.Count + Environment.NewLine;
			using (StreamWriter streamWriter = new StreamWriter(mOnTickLog, append: true))
			{
				streamWriter.WriteLine(str);
			}
			// Pending-order cycle over successive passes: with no orders, open one and clear the
			// flag; with the flag clear and a first order of TestOrderLabel and BuyLimit, modify
			// every order and set the flag; with the flag set, delete every order. If the flag is
			// clear and the first order does not match, nothing changes.
			if (PendingOrders.Count == 0)
			{
				OpenPendingOrder();
				mOrdModify = false;
			}
			else
			{
				if (mOrdModify)
				{
					// Walks from the last index down, so if each delete shrinks the collection,
					// the indices still to be visited stay valid.
					for (int i = PendingOrders.Count - 1; i >= 0; i--)
					{
						DeletePendingOrder(PendingOrders[i].OrderId);
					}
				}
				// mOrdModify is tested first, so after the delete loop this condition
				// short-circuits before PendingOrders[0] is read from a collection that may now be
				// empty. Only the first order's label and type are checked, but every order is
				// then modified.
				if (!mOrdModify && PendingOrders[0].Label == "TestOrderLabel" && PendingOrders[0].OrderType == (int)OrderType.BuyLimit)
				{
					for (int i = 0; i < PendingOrders.Count; i++)
					{
						ModifyPendingOrder(PendingOrders[i].OrderId);
					}
					mOrdModify = true;
				}
			}
			str = "Positions.Count = " + Positions.Count + Environment.NewLine;
			using (StreamWriter streamWriter = new StreamWriter(mOnTickLog, append: true))
			{
				streamWriter.WriteLine(str);
			}
			// Same cycle for positions: open on an empty list and return, modify on the next pass,
			// close on the pass after that.
			if (Positions.Count == 0)
			{
				OpenPosition();
				mPosModify = false;
				return;
			}
			if (mPosModify)
			{
				// Runs from the last index down for the same reason as the pending-order delete
				// loop.
				for (int i = Positions.Count - 1; i >= 0; i--)
				{
					ClosePosition(Positions[i].PositionId, Positions[i].Volume);
				}
			}
			// As with orders, the flag test comes first, so Positions[0] is not read right after
			// the close loop; every position is modified when the first one matches.
			if (!mPosModify && Positions[0].Label == "TestPosLabel" && Positions[0].PositionType == (int)PositionType.Buy)
			{
				for (int i = 0; i < Positions.Count; i++)
				{
					ModifyPosition(Positions[i].PositionId);
				}
				mPosModify = true;
			}
		}

		/// <summary>
		/// Writes the parameter values to the tick log. The symbol properties, account figures, bot
		/// settings, executed-order and deal history, and the margin check go to the start log,
		/// each block in its own append.
		/// </summary>
		public void OnStart()
		{
			string str = "";
			str = str + "StrValue = " + StrValue + Environment.NewLine;
			str = str + "FloatValue = " + FloatValue + Environment.NewLine;
			str = str + "intValue = " + intValue + Environment.NewLine;
			str = str + "BoolValue = " + BoolValue + Environment.NewLine;
			str = str + "EnumValue = " + EnumValue + Environment.NewLine;
			str = str + "UserType = " + UserType + Environment.NewLine;
			using (StreamWriter streamWriter = new StreamWriter(mOnTickLog, append: true))
			{
				streamWriter.WriteLine(str);
			}
			str = "Symbol: " + Symbol.SymbolName + Environment.NewLine + " Quote.Time = " + Symbol.Quote.Time.ToString("dd.MM.yyyy HH:mm:ss:fff") + Environment.NewLine + " Quote.Bid = " + Symbol.Quote.Bid.ToString() + Environment.NewLine + " Quote.Ask = " + Symbol.Quote.Ask.ToString() + Environment.NewLine + " CalculationType = " + Symbol.CalculationType.ToString() + Environment.NewLine + " Commission = " + Symbol.Commission.ToString() + Environment.NewLine + " ContractSize = " + Symbol.ContractSize.ToString() + Environment.NewLine + " Digits = " + Symbol.Digits.ToString() + Environment.NewLine + " GapLevel = " + Symbol.GapLevel.ToString() + Environment.NewLine + " MarginCurrency = " + Symbol.MarginCurrency.ToString() + Environment.NewLine + " Percentage = " + Symbol.Percentage.ToString() + Environment.NewLine + " ProfitCurrency = " + Symbol.ProfitCurrency.ToString() + Environment.NewLine + " Spread = " + Symbol.Spread.ToString() + Environment.NewLine + " StopLevel = " + Symbol.StopLevel.ToString() + Environment.NewLine + " SwapLong = " + Symbol.SwapLong.ToString() + Environment.NewLine + " SwapShort = " + Symbol.SwapShort.ToString() + Environment.NewLine + " SymbolGroupId = " + Symbol.SymbolGroupId.ToString() + Environment.NewLine + " TradeForbidden = " + Symbol.TradeForbidden.ToString() + Environment.NewLine + " Point = " + Symbol.Point.ToString() + Environment.NewLine;
			using (StreamWriter streamWriter = new StreamWriter(mOnStartLog, append: true))
			{
				streamWriter.WriteLine(str);
			}
			str = "Account: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + Environment.NewLine + " AcccountId = " + Account.AccountId + Environment.NewLine + " TradePemisssion = " + Account.TradePermission + Environment.NewLine + " Leverage = " + Account.Leverage + Environment.NewLine + " MaxOrdersCount = " + Account.MaxOrdersCount + Environment.NewLine + " SumDeals = " + Account.SumDeals + Environment.NewLine + " IsDemo = " + Account.IsDemo + Environment.NewLine + " Balance = " + Account.Balance + Environment.NewLine + " Equity = " + Account.Equity + Environment.NewLine + " FreeEquity = " + Account.FreeEquity + Environment.NewLine + " Profit = " + Account.Profit + Environment.NewLine + " Margin = " + Account.Margin + Environment.NewLine + " MinLot = " + Account.MinLot + Environment.NewLine;
			using (StreamWriter streamWriter = new StreamWriter(mOnStartLog, append: true))
			{
				streamWriter.WriteLine(str);
			}
			str = "BotParams: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + Environment.NewLine + " SymbolName = " + BotParams.SymbolName + Environment.NewLine + " Tag = " + BotParams.Tag + Environment.NewLine + " TimerValue = " + BotParams.TimerValue + Environment.NewLine;
			using (StreamWriter streamWriter = new StreamWriter(mOnStartLog, append: true))
			{
				streamWriter.WriteLine(str);
			}
			int iResult = 0;
			// The Select return code is logged but not checked; the list of ids below is built
			// from whatever ExecutedOrders holds afterwards, and an empty collection gives just
			// the heading.
			iResult = ExecutedOrders.Select(false, 10000);
			using (StreamWriter streamWriter = new StreamWriter(mOnStartLog, append: true))
			{
				streamWriter.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " ExecutedOrders.Select Result: " + iResult);
			}
			str = " ExecutedOrders (Ids):";
			for (int i = 0; i < ExecutedOrders.Count; i++)
			{
				str = str + " " + ExecutedOrders[i].OrderId;
			}
			using (StreamWriter streamWriter = new StreamWriter(mOnStartLog, append: true))
			{
				streamWriter.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + str + Environment.NewLine);
			}
			if (ExecutedOrders.Count > 0)
			{
				// Looks up the first entry again by its id, so the detail block also shows whether
				// Find resolves an id taken from the list; if it does not, a not-found line is
				// appended to the ids text.
				ExecutedOrder executedOrder = ExecutedOrders.Find(ExecutedOrders[0].OrderId);
				if (executedOrder != null)
				{
					str = "ExecutedOrders[0]: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + Environment.NewLine + " CloseDate = " + executedOrder.CloseDate + Environment.NewLine + " ClosePrice = " + executedOrder.ClosePrice + Environment.NewLine + " OpenDate = " + executedOrder.OpenDate + Environment.NewLine + " OpenPrice = " + executedOrder.OpenPrice + Environment.NewLine + " OrderId = " + executedOrder.OrderId + Environment.NewLine + " OrderType = " + executedOrder.OrderType + Environment.NewLine + " Status = " + executedOrder.Status + Environment.NewLine + " StopLoss = " + executedOrder.StopLoss + Environment.NewLine + " SymbolName = " + executedOrder.SymbolName + Environment.NewLine + " TakeProfit = " + executedOrder.TakeProfit + Environment.NewLine;
				}
				else
				{
					str += " executedOrder not found " + Environment.NewLine;
				}
				using StreamWriter streamWriter = new StreamWriter(mOnStartLog, append: true);
				streamWriter.WriteLine(str);
			}
			// Deals is handled the same way: the result code is logged, the ids are listed, and
			// the first deal is found again by its DealId for a detail block.
			iResult = Deals.Select(false, 10000);
			using (StreamWriter streamWriter = new StreamWriter(mOnStartLog, append: true))
			{
				streamWriter.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Deals.Select Result: " + iResult);
			}
			str = " Deals (Ids):";
			for (int i = 0; i < Deals.Count; i++)
			{
				str = str + " " + Deals[i].DealId;
			}
			using (StreamWriter streamWriter = new StreamWriter(mOnStartLog, append: true))
			{
				streamWriter.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + str + Environment.NewLine);
			}
			if (Deals.Count > 0)
			{
				Deal deal = Deals.Find(Deals[0].DealId);
				if (deal != null)
				{
					str = "Deals[0]: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + Environment.NewLine + " Balance = " + deal.Balance + Environment.NewLine + " CloseDate = " + deal.CloseDate + Environment.NewLine + " ClosePrice = " + deal.ClosePrice + Environment.NewLine + " Commission = " + deal.Commission + Environment.NewLine + " DealId = " + deal.DealId + Environment.NewLine + " DepositClosePrice = " + deal.DepositClosePrice + Environment.NewLine + " OpenDate = " + deal.OpenDate + Environment.NewLine + " OpenPrice = " + deal.OpenPrice + Environment.NewLine + " OperationType = " + deal.OperationType + Environment.NewLine + " PositionId = " + deal.PositionId + Environment.NewLine + " Profit = " + deal.Profit + Environment.NewLine + " QuoteClosePrice = " + deal.QuoteClosePrice + Environment.NewLine + " SpendBonusesCount = " + deal.SpendBonusesCount + Environment.NewLine + " StopLoss = " + deal.StopLoss + Environment.NewLine + " Swap = " + deal.Swap + Environment.NewLine + " SymbolName = " + deal.SymbolName + Environment.NewLine + " TakeProfit = " + deal.TakeProfit + Environment.NewLine;
				}
				else
				{
					str += " Deal not found " + Environment.NewLine;
				}
				using StreamWriter streamWriter = new StreamWriter(mOnStartLog, append: true);
				streamWriter.WriteLine(str);
			}
			string symbolName = "EURUSD";
			double lot = 0.1;
			// The symbol is fixed to EURUSD here, not taken from the bot's Symbol.
			// Without that symbol on the server the price is 0, and Check's failure goes unlogged.
			double price = Symbols.Find(symbolName)?.Quote.Bid ?? 0;
			// Check returns margin and profit for a 0.1 Buy at the price read above.
			int result = Positions.Check(symbolName, PositionType.Buy, lot, price, out var margin, out var profit);
			if (result == 0)
			{
				str = " Positions.Check(" + symbolName + ", PositionType.Buy, " + lot + ", " + price + ", out margin, out profit):";
				str = str + " result: " + result + ", margin: " + margin + ", profit: " + profit;
				using (StreamWriter streamWriter = new StreamWriter(mOnStartLog, append: true))
				{
					streamWriter.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + str + Environment.NewLine);
				}
			}
		}

		/// <summary>
		/// Closes positions and then deletes pending orders, each loop running from the last index
		/// down, and builds one string with one line per attempt that is written once to the stop
		/// log. With nothing open, the string stays empty and a blank line is written.
		/// </summary>
		public void OnStop()
		{
			string str = "";
			int iRetCode = 0;
			if (Positions.Count > 0)
			{
				for (int i = Positions.Count - 1; i >= 0; i--)
				{
					str = str + "ClosePosition: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff");
					int positionId = Positions[i].PositionId;
					// Close gets -1.0 in the volume slot, as in ClosePosition; the failure line
					// names the id because several results share one string.
					iRetCode = Positions.Close(positionId, -1.0, false);
					if (iRetCode == 0)
					{
						str = str + " Success, PositionId = " + positionId.ToString() + Environment.NewLine;
						continue;
					}
					str = str + " Failed, PositionId = " + positionId + ", ServerErrorCode = " + iRetCode + Environment.NewLine;
				}
			}
			if (PendingOrders.Count > 0)
			{
				for (int i = PendingOrders.Count - 1; i >= 0; i--)
				{
					str = str + "DeletePendingOrder: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff");
					int orderId = PendingOrders[i].OrderId;
					// Each failure line carries the order id and the server code, so one failed
					// delete does not stop the loop from trying the rest.
					iRetCode = PendingOrders.Delete(orderId, false);
					if (iRetCode == 0)
					{
						str = str + " Success, OrderId = " + orderId.ToString() + Environment.NewLine;
						continue;
					}
					str = str + " Failed, OrderId = " + orderId + ", ServerErrorCode = " + iRetCode + Environment.NewLine;
				}
			}
			using StreamWriter streamWriter = new StreamWriter(mOnStopLog, append: true);
			streamWriter.WriteLine(str);
		}
	}
}
