/*
 * Runs a two-sided grid on the chart symbol. When a side has no open positions and no stop orders,
 * OnTick opens one market position on that side. SetGrid then stacks stop orders at fixed point
 * steps away from the quote. On every tick CheckProfit works out the volume-weighted average entry
 * price of each side and its take-profit target. When price reaches the target, that side's
 * positions are closed and its stop orders deleted, which leaves the side empty so the next tick
 * starts it again. OnStop closes everything and deletes pending orders, and every outcome is
 * appended to a text log.
 */
using System;
using System.IO;
namespace dorvoLin.Bots
{
  public class NewBot : Bot
  {
    string mOnTickLog = AssemblyPath + "OnTick.txt";
    string mOnStartLog = AssemblyPath + "OnStart.txt";
    string mOnStopLog = AssemblyPath + "OnStop.txt";
    /// <summary>
    /// Every log line written by the shown code goes to this file, which sits next to the bot's
    /// assembly.
    /// </summary>
    string mCommonLog = AssemblyPath + "CommonLog.txt";
    
    /// <summary>
    /// Volume used both for the market entry and for every grid stop order on either side.
    /// </summary>
    [Parameter("Lot", MinValue = 0.1, MaxValue = 1 )]
    public double Lot  = 0.1;
    
    /// <summary>
    /// Levels per side: one market entry plus orders - 1 stop orders, so the default 6 gives one
    /// position and five stops.
    /// </summary>
    [Parameter("Orders", MinValue = 1, MaxValue = 10 )]
    public int orders = 6;
    
    /// <summary>
    /// Distance between neighbouring grid levels in points, where a point is 10^-Digits of the
    /// symbol.
    /// </summary>
    [Parameter("Step", MinValue = 10, MaxValue = 1000 )]
    public int step = 100;
    
    /// <summary>
    /// Take-profit distance in points from the average entry price; CheckProfit divides it by the
    /// number of open positions on that side.
    /// </summary>
    [Parameter("Take Profit", MinValue = 1, MaxValue = 1000)]
    public int TP = 5;
    
    /// <summary>
    /// Directory of the executing assembly with a trailing separator, so a bare file name can be
    /// appended directly, as the log fields above do.
    /// </summary>
    static string AssemblyPath
    {
      get
      {
        string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        return path + Path.DirectorySeparatorChar;
      }
    }
    
    /// <summary>
    /// Counts open buy positions on the chart symbol; OnTick uses zero here, together with zero buy
    /// stops, as the sign to restart the buy side.
    /// </summary>
    private int GetOpenBuy()
    {
      int k = 0;
      // Each entry is looked up again by id and skipped if Find returns null, so a position that
      // disappears during the loop is not counted.
      for (int i = Positions.Count - 1; i >= 0; i--)
      {
        Position position = Positions.Find(Positions[i].PositionId);
        if (position != null)
          if (position.PositionType == (int)PositionType.Buy)
            if (position.SymbolName == Symbol.SymbolName)
            {
              k++;
            }
      }
      return k;
    }
    
    /// <summary>
    /// Counts buy stop orders on the current symbol, which is what the buy grid places.
    /// </summary>
    private int GetBuyStop()
    {
      int k = 0;
      for (int i = PendingOrders.Count - 1; i >= 0; i--)
      {
        PendingOrder pendingOrder = PendingOrders.Find(PendingOrders[i].OrderId);
        if (pendingOrder != null)
          if (pendingOrder.OrderType == (int)OrderType.BuyStop)
            if (pendingOrder.SymbolName == Symbol.SymbolName)
            {
              k++;
            }
      }
      return k;
    }

    /// <summary>
    /// Sell-side counterpart of GetOpenBuy, counting sell positions on the chart symbol only.
    /// </summary>
    private int GetOpenSell()
    {
      int k = 0;
      for (int i = Positions.Count - 1; i >= 0; i--)
      {
        Position position = Positions.Find(Positions[i].PositionId);
        if (position != null)
          if (position.PositionType == (int)PositionType.Sell)
            if (position.SymbolName == Symbol.SymbolName)
            {
              k++;
            }
      }
      return k;
    }
    
    /// <summary>
    /// Counts sell stop orders on the chart symbol, the order type SetGrid places for the sell
    /// side.
    /// </summary>
    private int GetSellStop()
    {
      int k = 0;
      for (int i = PendingOrders.Count - 1; i >= 0; i--)
      {
        PendingOrder pendingOrder = PendingOrders.Find(PendingOrders[i].OrderId);
        if (pendingOrder != null)
          if (pendingOrder.OrderType == (int)OrderType.SellStop)
            if (pendingOrder.SymbolName == Symbol.SymbolName)
            {
              k++;
            }
      }
      return k;   
    }

    /// <summary>
    /// Opens the file in append mode for each call, so the file is created if missing and closed
    /// again after every line; WriteLine adds its own newline after any newline already in the
    /// text.
    /// </summary>
    private void Print(string file, string line)
    {
      using (StreamWriter sw = new StreamWriter(file, true))
      {
        sw.WriteLine(line);
      }
    }

    /// <summary>
    /// Counts buy and sell positions across all symbols, not just the chart symbol; the close
    /// methods use it only as an entry gate.
    /// </summary>
    private int GetPositionCount()
    {
      int positionCount = 0;
      for (int i = Positions.Count - 1; i >= 0; i--)
      {
        Position position = Positions.Find(Positions[i].PositionId);
        if (position != null)
          if (position.PositionType == (int)PositionType.Buy || position.PositionType == (int)PositionType.Sell)
          {
            positionCount = positionCount + 1;
          }
      }
      return positionCount;
    }

    /// <summary>
    /// Counts buy stop and sell stop orders across all symbols; the delete methods use it as their
    /// entry gate.
    /// </summary>
    private int GetStopOrdersCount()
    {
      int k = 0;
      for (int i = PendingOrders.Count - 1; i >= 0; i--)
      {
        PendingOrder pendingOrder = PendingOrders.Find(PendingOrders[i].OrderId);
        if (pendingOrder != null)
          if (pendingOrder.OrderType == (int)OrderType.BuyStop || pendingOrder.OrderType == (int)OrderType.SellStop)
          { 
            k++;
          }
      }
      return k;
    }
    
    /// <summary>
    /// Closes every position found, on any symbol and of either type, each for its full volume;
    /// OnStop calls it on shutdown.
    /// </summary>
    private void CloseAllPos()
    {
      string log = "";
      int result;
      
      log = log + "Positions Count = " + GetPositionCount().ToString() + Environment.NewLine;
      if (GetPositionCount() > 0)
      {
        // Iterating from the end means that if closing removes an entry from Positions, the
        // indices not yet visited still point at unvisited entries.
        for (int i = Positions.Count - 1; i >= 0; i--)
        {
          {
            Position position = Positions.Find(Positions[i].PositionId);
            if (position != null)
            {
              result = Positions.Close(position.PositionId, position.Volume, false);
              // A result of 0 is treated as success; any other value is logged as the server error
              // code and the loop moves on, so one failure does not stop the rest.
              if (result == 0)
              {
                log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Closed Success, PositionId = " + position.PositionId.ToString() + "  CurrentProfit:" + position.Profit.ToString() + Environment.NewLine;
                Print(mCommonLog, log);
              }
              else
              {
                log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Closed Failed, ServerErrorCode = " + result.ToString() + Environment.NewLine;
                Print(mCommonLog, log);
              }
            }
          }
        }
      }
      else
      {
        log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Positions not found! ";
        Print(mCommonLog, log);
      }
    }

    /// <summary>
    /// Closes only buy positions on the chart symbol, logging each outcome; CheckProfit calls it
    /// once the buy average reaches its target.
    /// </summary>
    private void CloseBuy()
    {
      string log = "";
      int result;
      
      log = log + "Positions Count = " + GetPositionCount().ToString() + Environment.NewLine;
      // The gate counts positions on every symbol, so the loop also runs when only other symbols
      // hold positions; the type and symbol checks inside leave those untouched.
      if (GetPositionCount() > 0)
      {
        for (int i = Positions.Count - 1; i >= 0; i--)
        {
          {
            Position position = Positions.Find(Positions[i].PositionId);
            if (position != null)
              if (position.PositionType == (int)PositionType.Buy)
                if (position.SymbolName == Symbol.SymbolName)
                {
                  result = Positions.Close(position.PositionId, position.Volume, false);
                  if (result == 0)
                  {
                    log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Closed Success, PositionId = " + position.PositionId.ToString() + "  CurrentProfit:" + position.Profit.ToString() + Environment.NewLine;
                    Print(mCommonLog, log);
                  }
                  else
                  {
                    log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Closed Failed, ServerErrorCode = " + result.ToString() + Environment.NewLine;
                    Print(mCommonLog, log);
                  }
                }
          }
        }
      }
      else
      {
        log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Positions not found! ";
        Print(mCommonLog, log);
      }
    }
    
    /// <summary>
    /// Sell-side counterpart of CloseBuy, closing sell positions on the chart symbol with the same
    /// logging and gate.
    /// </summary>
    private void CloseSell()
    {
      string log = "";
      int result;
      
      log = log + "Positions Count = " + GetPositionCount().ToString() + Environment.NewLine;
      if (GetPositionCount() > 0)
      {
        for (int i = Positions.Count - 1; i >= 0; i--)
        {
          {
            Position position = Positions.Find(Positions[i].PositionId);
            if (position != null)
              if (position.PositionType == (int)PositionType.Sell)
                if (position.SymbolName == Symbol.SymbolName)
                {
                  result = Positions.Close(position.PositionId, position.Volume, false);
                  if (result == 0)
                  {
                    log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Closed Success, PositionId = " + position.PositionId.ToString() + "  CurrentProfit:" + position.Profit.ToString() + Environment.NewLine;
                    Print(mCommonLog, log);
                  }
                  else
                  {
                    log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Closed Failed, ServerErrorCode = " + result.ToString() + Environment.NewLine;
                    Print(mCommonLog, log);
                  }
                }
          }
        }
      }
      else
      {
        log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Positions not found! ";
        Print(mCommonLog, log);
      }
    }

    /// <summary>
    /// Deletes every pending order in the collection, whatever its type or symbol, once at least
    /// one buy or sell stop exists anywhere.
    /// </summary>
    private void DeletePendingOrders()
    {
      string log = "";
      int result;
      
      // The stop-order count is written to the log before any deletion, so the log shows how many
      // were present at the start.
      log = "Orders Count = " + GetStopOrdersCount().ToString() + Environment.NewLine;
      Print(mCommonLog, log);
      
      if (GetStopOrdersCount() > 0)
      {
        for (int i = PendingOrders.Count - 1; i >= 0; i--)
        {
          {
            PendingOrder pendingOrder = PendingOrders.Find(PendingOrders[i].OrderId);
            if (pendingOrder != null)
            {
              result = PendingOrders.Delete(pendingOrder.OrderId, false);
              if (result == 0)
              {
                log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Delete Success, OrderId = " + pendingOrder.OrderId.ToString() + Environment.NewLine;
                Print(mCommonLog, log);
              }
              else
              {
                log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Delete Failed, ServerErrorCode = " + result.ToString() + Environment.NewLine;
                Print(mCommonLog, log);
              }
            }
          }
        }
      }
      else
      {
        log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Positions not found! ";
        Print(mCommonLog, log);
      }
    }
    
    /// <summary>
    /// Deletes only buy stop orders on the current symbol, which make up the buy grid.
    /// </summary>
    private void DelBuyStopOrders()
    {
      string log = "";
      int result;
      
      log = "Orders Count = " + GetStopOrdersCount().ToString() + Environment.NewLine;
      Print(mCommonLog, log);
      
      // The gate counts buy and sell stops on all symbols; the type and symbol filters below
      // narrow the deletions to buy stops on the chart symbol.
      if (GetStopOrdersCount() > 0)
      {
        for (int i = PendingOrders.Count - 1; i >= 0; i--)
        {
          {
            PendingOrder pendingOrder = PendingOrders.Find(PendingOrders[i].OrderId);
            if (pendingOrder != null)
              if (pendingOrder.OrderType == (int)OrderType.BuyStop)
                if (pendingOrder.SymbolName == Symbol.SymbolName)
                {
                  result = PendingOrders.Delete(pendingOrder.OrderId, false);
                  if (result == 0)
                  {
                    log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Delete Success, OrderId = " + pendingOrder.OrderId.ToString() + Environment.NewLine;
                    Print(mCommonLog, log);
                  }
                  else
                  {
                    log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Delete Failed, ServerErrorCode = " + result.ToString() + Environment.NewLine;
                    Print(mCommonLog, log);
                  }
                }
          }
        }
      }
      else
      {
        log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Positions not found! ";
        Print(mCommonLog, log);
      }
    }
    
    /// <summary>
    /// Deletes sell stop orders on the chart symbol only, mirroring DelBuyStopOrders; CheckProfit
    /// calls it after CloseSell so the sell side ends up empty.
    /// </summary>
    private void DelSellStopOrders()
    {
      string log = "";
      int result;
      
      log = "Orders Count = " + GetStopOrdersCount().ToString() + Environment.NewLine;
      Print(mCommonLog, log);
      
      if (GetStopOrdersCount() > 0)
      {
        for (int i = PendingOrders.Count - 1; i >= 0; i--)
        {
          {
            PendingOrder pendingOrder = PendingOrders.Find(PendingOrders[i].OrderId);
            if (pendingOrder != null)
              if (pendingOrder.OrderType == (int)OrderType.SellStop)
                if (pendingOrder.SymbolName == Symbol.SymbolName)
                {
                  result = PendingOrders.Delete(pendingOrder.OrderId, false);
                  if (result == 0)
                  {
                    log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Delete Success, OrderId = " + pendingOrder.OrderId.ToString() + Environment.NewLine;
                    Print(mCommonLog, log);
                  }
                  else
                  {
                    log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Delete Failed, ServerErrorCode = " + result.ToString() + Environment.NewLine;
                    Print(mCommonLog, log);
                  }
                }
          }
        }
      }
      else
      {
        log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Positions not found! ";
        Print(mCommonLog, log);
      }
    }
    
    /// <summary>
    /// Places _orders - 1 stop orders, each one _step points beyond the one before it. An ord of
    /// 100 builds buy stops upward from the ask, 101 builds sell stops downward from the bid, and
    /// any other value places nothing.
    /// </summary>
    private int SetGrid(int ord, int _orders, int _step)
    {
      // The quote is read once, and each level is offset from the previous level rather than from
      // a fresh quote, so the spacing stays even while orders are being sent.
      double bid = Symbol.Quote.Bid;
      double ask = Symbol.Quote.Ask;
      int result;
      int pendingOrderId;
      // Size of one point, for example 0.00001 when Digits is 5.
      double point = 1/Math.Pow(10, Symbol.Digits);
      string log = "";

      // Starting at 1 keeps the count at _orders - 1, because the market position opened by OnTick
      // counts as the first level.
      for (int i = 1; i < _orders; i++)
      {
        if (ord == 100)
        {
          // Worked example: ask 1.10000, Digits 5, step 100 and orders 6 give buy stops at
          // 1.10100, 1.10200, 1.10300, 1.10400 and 1.10500.
          ask = ask + _step * point;
          // Buy stops are placed above the ask and sell stops below the bid, so the grid adds to
          // each side as price moves against the opposite one.
          result = PendingOrders.Open(Symbol.SymbolName, OrderType.BuyStop, Lot, ask, 0, 0, "TestSetkaBuyLimit", out pendingOrderId, false, false);
          // A failed order is logged and the loop continues, so a grid can end up with fewer
          // levels than requested.
          if (result == 0)
          {
            log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Pending order BuyLimit, OrderId = " + pendingOrderId.ToString() + Environment.NewLine;
            Print(mCommonLog, log);
          }
          else
          {
            log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Opened BuyLimit Failed, ServerErrorCode = " + result.ToString() + Environment.NewLine;
            Print(mCommonLog, log);
          }
        }

        if (ord == 101)
        {
          // Bid 1.10000 with the same settings gives sell stops at 1.09900 down to 1.09500.
          bid = bid - _step * point;
          result = PendingOrders.Open(Symbol.SymbolName, OrderType.SellStop, Lot, bid, 0, 0, "TestSetkaSellLimit", out pendingOrderId, false, false);
          if (result == 0)
          {
            log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Pending order SellLimit, OrderId = " + pendingOrderId.ToString() + Environment.NewLine;
            Print(mCommonLog, log);
          }
          else
          {
            log = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Opened SellLimit Failed, ServerErrorCode = " + result.ToString() + Environment.NewLine;
            Print(mCommonLog, log);
          }
        }
      }
      // Returns 0 whatever the individual order results were; OnTick ignores the return value.
      return 0;
    }
    
    /// <summary>
    /// For each side, computes the volume-weighted average open price of positions on the chart
    /// symbol and closes the side once price passes that average by its share of TP.
    /// </summary>
    private void CheckProfit()
    {
      double openPrice = 0, volume=0;
      double profitBuySumm=0, profitSellSumm=0;
      int buyPosCount=0, sellPosCount=0;
      double buyTotalVolume = 0, sellTotalVolume = 0;
      double averageBuyPrice = 0, averageSellPrice = 0;
      double tp1, tp2;
      double point = 1/Math.Pow(10, Symbol.Digits);

      for (int i = Positions.Count - 1; i >= 0; i--)
      {
        Position position = Positions.Find(Positions[i].PositionId);
        if (position != null)
          if (position.SymbolName == Symbol.SymbolName)
          {
            openPrice = position.OpenPrice;
            volume = position.Volume;

            if (position.PositionType == (int)PositionType.Buy)
            {
              buyPosCount++;
              // Sums price times volume so that dividing by total volume gives the volume-weighted
              // average entry price.
              profitBuySumm += openPrice * volume;
              buyTotalVolume += volume;
            }
            if (position.PositionType == (int)PositionType.Sell)
            {
              sellPosCount++;
              profitSellSumm += openPrice * volume;
              sellTotalVolume += volume;
            }
          }
      }

      if(buyPosCount > 0)
      {
        // Example: buys of 0.1 at 1.10000 and 0.1 at 1.10100 give (0.11 + 0.1101) / 0.2 = 1.10050;
        // the count check keeps the division from running with zero volume.
        averageBuyPrice = Math.Round((profitBuySumm/buyTotalVolume), Symbol.Digits);
      }
      else
      {
        averageBuyPrice = 0;
      }

      if (sellPosCount > 0)
      {
        averageSellPrice = Math.Round((profitSellSumm/sellTotalVolume), Symbol.Digits);
      }
      else
      {
        averageSellPrice = 0;
      }

      if (buyPosCount > 0)
      {
        // The take-profit distance shrinks as positions pile up: TP 6 with two buys gives 3
        // points, so the target above is 1.10053.
        tp1 = (double)TP / buyPosCount;
      }
      else
      {
        tp1 = TP;
      }

      if (sellPosCount > 0)
      {
        tp2 = (double)TP / sellPosCount;
      }
      else
      {
        tp2 = TP;
      }
    
      if (TP != 0)
      {
        if(buyPosCount > 0)
          if(Symbol.Quote.Bid >= Math.Round(averageBuyPrice + tp1 * point, Symbol.Digits))
          {
            // Positions are closed before the remaining buy stops are deleted; once both are done,
            // GetOpenBuy and GetBuyStop return zero and the next tick opens a fresh buy grid.
            CloseBuy();
            DelBuyStopOrders();
          }

        if(sellPosCount > 0)
          if(Symbol.Quote.Ask <= Math.Round(averageSellPrice - tp2 * point, Symbol.Digits))
          {
            CloseSell();
            DelSellStopOrders();
        }
      }
    }

    /// <summary>
    /// Each tick first restarts any side that is fully empty and then checks both sides for take
    /// profit.
    /// </summary>
    public void OnTick()
    {
      {
        int positionId;
        int result;
        string marketLog;

        // A side is restarted only when it has neither positions nor stops, so a partly filled
        // grid is left alone until CheckProfit clears it.
        if (GetOpenBuy() == 0 && GetBuyStop() == 0)
        {
          result = Positions.Open(Symbol.SymbolName, PositionType.Buy, Lot, 0, 0, 0, 0, "TestSetkaBuyLimit", out positionId, false, false);
          if (result == 0)
          {
            marketLog = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + "  Opened Buy";
            Print(mCommonLog, "Open Buy" + Environment.NewLine);
          }
          else
          {
            marketLog = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Opened Buy Failed, ServerErrorCode = " + result.ToString() + Environment.NewLine;
            Print(mCommonLog, marketLog);
          }
          // The grid is placed whether or not the market order succeeded, with levels measured
          // from the current quote.
          SetGrid(100, orders, step);
        }

        // The sell side uses stop orders, matching GetSellStop, so this check and the grid type
        // must change together.
        if (GetOpenSell() == 0 && GetSellStop() == 0)
        {
          // Same entry as the buy side, but with a sell market position followed by a sell stop
          // grid.
          result = Positions.Open(Symbol.SymbolName, PositionType.Sell, Lot, 0, 0, 0, 0, "TestSetkaSellLimit", out positionId, false, false);
          if (result == 0)
          {
            marketLog = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + "  Opened Sell";
            Print(mCommonLog, "Open Sell" + Environment.NewLine);
          }
          else
          {
            marketLog = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff") + " Opened Sell Failed, ServerErrorCode = " + result.ToString() + Environment.NewLine;
            Print(mCommonLog, marketLog);
          }
          SetGrid(101, orders, step);
        }

        // Runs on every tick, including the tick that just opened a side.
        CheckProfit();
      }
    }
    
    /// <summary>
    /// The timer and start handlers are empty; all trading is driven from OnTick.
    /// </summary>
    public void OnTimer()
    {}

    public void OnStart()
    {}
    
    /// <summary>
    /// On shutdown, positions on all symbols are closed first and then pending orders are deleted,
    /// each outcome going to the common log.
    /// </summary>
    public void OnStop()
    {
      CloseAllPos();
      DeletePendingOrders();
    }
  }
}
