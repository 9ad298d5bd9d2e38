namespace dorvoLin.Bots
{
    /// <summary>
    /// Thin wrapper over the terminal's position list; every read goes to the API, so Count and the
    /// items can change between calls.
    /// </summary>
    public class Positions
    {
        readonly TraderAPI.IPositions m_APIPositions;
        public int Count
        {
            get { return m_APIPositions.Count; }
        }
        /// <summary>
        /// Returns null both when the API call fails and when the slot holds a position with a
        /// negative id, so callers cannot tell the two apart.
        /// </summary>
        public Position this[int itemIndex]
        {
            get
            {
                TraderAPI.TPosition api_result = new TraderAPI.TPosition();
                if (m_APIPositions.GetItem(itemIndex, ref api_result) != TraderAPI.ErrorType.Success)
                    return null;
                Position result = null;
                // A position id of -1 or below is treated as an empty slot rather than a real
                // position.
                if (api_result.PositionId > -1)
                {
                    result = new Position(api_result);
                    return result;
                }
                else return null;
            }
        }

        public Positions(TraderAPI.IPositions positions)
        {
            m_APIPositions = positions;
        }

        /// <summary>
        /// Same null rules as the indexer: a failed lookup and a negative id both give null.
        /// </summary>
        public Position Find(int id)
        {
            TraderAPI.TPosition ret = new TraderAPI.TPosition();
            if (m_APIPositions.GetById(id, ref ret) != TraderAPI.ErrorType.Success)
                return null;
            Position result = null;
            if (ret.PositionId > -1)
            {
                result = new Position(ret);
                return result;
            }
            else return null;
        }

        /// <summary>
        /// The id assigned by the API is written back into the caller's operation after the call,
        /// even when the result reports failure, so PositionId starts at -1 and may stay there.
        /// </summary>
        public int Open(ref OpenPositionOperation position, bool isJustCheck = false, bool isAsync = false)
        {
            int id = -1;
            TraderAPI.TOpenPositionOperation api_position = new TraderAPI.TOpenPositionOperation()
            {
                SymbolName = position.SymbolName,
                PositionType = position.PositionType,
                Volume = position.Volume,
                TakeProfit = position.TakeProfit,
                StopLoss = position.StopLoss,
                TakeProfitByPips = position.TakeProfitByPips,
                StopLossByPips = position.StopLossByPips,
                LabelField = position.Label,
                PositionId = position.PositionId
            };
            // The API result code is returned unchanged; compare it with the API's error codes
            // rather than treating it as a position id.
            var result = m_APIPositions.Open(ref api_position, ref id, isJustCheck, isAsync);
            position.PositionId = id;
            return result;
        }

        /// <summary>
        /// positionId is set to -1 before the call, so it holds -1 unless the API fills it in.
        /// </summary>
        public int Open(string symbolName, PositionType positionType, double volume, double takeProfit, double stopLoss, int takeProfitByPips, int stopLossByPips, string label, out int positionId, bool isJustCheck = false, bool isAsync = false)
        {
            positionId = -1;
            TraderAPI.TOpenPositionOperation api_position = new TraderAPI.TOpenPositionOperation()
            {
                SymbolName = symbolName,
                PositionType = (int)positionType,
                Volume = volume,
                TakeProfit = takeProfit,
                StopLoss = stopLoss,
                TakeProfitByPips = takeProfitByPips,
                StopLossByPips = stopLossByPips,
                LabelField = label,
                PositionId = positionId
            };

            return m_APIPositions.Open(ref api_position, ref positionId, isJustCheck, isAsync);
        }

        /// <summary>
        /// Only the id, take profit and stop loss are passed on; the ref parameter is never written
        /// back.
        /// </summary>
        public int Modify(ref ModifyPositionOperation position, bool isJustCheck = false, bool isAsync = false)
        {
            TraderAPI.TModifyPositionOperation api_position = new TraderAPI.TModifyPositionOperation()
            {
                PositionId = position.PositionId,
                TakeProfit = position.TakeProfit,
                StopLoss = position.StopLoss
            };
            return m_APIPositions.Modify(ref api_position, isJustCheck, isAsync);
        }

        public int Modify(int positionId, double takeProfit, double stopLoss, bool isJustCheck = false, bool isAsync = false)
        {
            TraderAPI.TModifyPositionOperation api_position = new TraderAPI.TModifyPositionOperation()
            {
                PositionId = positionId,
                TakeProfit = takeProfit,
                StopLoss = stopLoss
            };
            return m_APIPositions.Modify(ref api_position, isJustCheck, isAsync);
        }

        /// <summary>
        /// A volume of -1 is passed through unchanged as the default.
        /// </summary>
        public int Close(int id, double volume = -1, bool isAsync = false)
        {
            return m_APIPositions.Close(id, volume, isAsync);
        }

        /// <summary>
        /// margin and profit come straight from the API's out parameters; read them only after
        /// checking the returned code.
        /// </summary>
        public int Check(string symbolName, PositionType positionType, double volume, double closePrice, out double margin, out double profit)
        {
            return m_APIPositions.Check(symbolName, (int)positionType, volume, closePrice, out margin, out profit);
        }
    }
}
