namespace dorvoLin.Bots
{
	using System;
	
	using TraderAPI;

	/// <summary>
	/// Open position operation.
	/// </summary>
	public class OpenPositionOperation
	{
		/// <summary>
		/// Gets or sets the name of the symbol.
		/// </summary>
		/// <value>The name of the symbol.</value>
		public string SymbolName { get; set; }
		
		/// <summary>
		/// Gets or sets the type of the position.
		/// </summary>
		/// <value>The type of the position.</value>
		public int PositionType { get; set; }
		
		/// <summary>
		/// Gets or sets the volume.
		/// </summary>
		/// <value>The volume.</value>
		public double Volume { get; set; }
		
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
		/// Gets or sets the take profit by pips.
		/// </summary>
		/// <value>The take profit by pips.</value>
		public int TakeProfitByPips { get; set; }
		
		/// <summary>
		/// Gets or sets the stop loss by pips.
		/// </summary>
		/// <value>The stop loss by pips.</value>
		public int StopLossByPips { get; set; }
		
		/// <summary>
		/// Gets or sets the position identifier.
		/// </summary>
		/// <value>The position identifier.</value>
		public int PositionId { get; set; }

		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		/// <value>The label.</value>
		public string Label { get; set; }
	}

	/// <summary>
	/// Modify position operation.
	/// </summary>
	public class ModifyPositionOperation
	{
		/// <summary>
		/// Gets or sets the position identifier.
		/// </summary>
		/// <value>The position identifier.</value>
		public int PositionId { get; set; }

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

	/// <summary>
	/// Position object class.
	/// </summary>
	public class Position
	{
		/// <summary>
		/// Position.
		/// </summary>
		private TPosition positionData;

		/// <summary>
		/// Position id.
		/// </summary>
		public int PositionId {
			get {
				return this.mPosition.PositionId;
			}
		}
		
		/// <summary>
		/// Symbol name.
		/// </summary>
		public string SymbolName {
			get {
				return this.mPosition.SymbolName;
			}
		}
		
		/// <summary>
		/// Position type.
		/// </summary>
		public int PositionType {
			get {
				// Returned as the raw integer from the structure; no enum is applied here.
				return this.mPosition.PositionType;
			}
		}
		
		/// <summary>
		/// Volume.
		/// </summary>
		public double Volume {
			get {
				return this.mPosition.Volume;
			}
		}
		
		/// <summary>
		/// Open price.
		/// </summary>
		public double OpenPrice {
			get {
				return this.mPosition.OpenPrice;
			}
		}
		
		/// <summary>
		/// Open date.
		/// </summary>
		public DateTime OpenDate {
			get {
				return this.mPosition.OpenDate;
			}
		}
		
		/// <summary>
		/// Take profit.
		/// </summary>
		public double TakeProfit {
			get {
				return this.mPosition.TakeProfit;
			}
		}
		
		/// <summary>
		/// Stop loss.
		/// </summary>
		public double StopLoss {
			get {
				return this.mPosition.StopLoss;
			}
		}
		
		/// <summary>
		/// Swap.
		/// </summary>
		public double Swap {
			get {
				return this.mPosition.Swap;
			}
		}
		
		/// <summary>
		/// Margin.
		/// </summary>
		public double Margin {
			get {
				return this.mPosition.Margin;
			}
		}
		
		/// <summary>
		/// Commission.
		/// </summary>
		public double Commission {
			get {
				return this.mPosition.Commission;
			}
		}
		
		/// <summary>
		/// Label.
		/// </summary>
		public string Label {
			get {
				// The label is read from the structure's LabelField.
				return this.mPosition.LabelField;
			}
		}
		
		/// <summary>
		/// Profit.
		/// </summary>
		public double Profit {
			get {
				return this.mPosition.Profit;
			}
		}

		/// <summary>
		/// Position property.
		/// </summary>
		/// <value>The position.</value>
		private TPosition mPosition {
			get {
				return this.positionData;
			}
			set {
				this.positionData = value;
			}
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="dorvoLin.Bots.Position"/> class.
		/// </summary>
		/// <param name="value">Position structure.</param>
		public Position(TPosition value)
		{
			// The position is kept as a snapshot. Its public properties have no setters, so values
			// such as Profit and Swap stay as they were when it was built.
			this.mPosition = value;
		}
	}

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
                TraderAPI.TPosition position = new TraderAPI.TPosition();
                if (m_APIPositions.GetItem(itemIndex, ref position) != TraderAPI.ErrorType.Success)
                    return null;
                // A position id of -1 or below is treated as an empty slot rather than a real
                // position.
                if (position.PositionId > -1)
                {
                    return new Position(position);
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
            TraderAPI.TPosition position = new TraderAPI.TPosition();
            if (m_APIPositions.GetById(id, ref position) != TraderAPI.ErrorType.Success)
                return null;
            if (position.PositionId > -1)
            {
                return new Position(position);
            }
            else return null;
        }

        /// <summary>
        /// The id assigned by the API is written back into the caller's operation after the call,
        /// even when the result reports failure, so PositionId starts at -1 and may stay there.
        /// </summary>
        public int Open(ref OpenPositionOperation operation, bool isJustCheck = false, bool isAsync = false)
        {
            int id = -1;
            TraderAPI.TOpenPositionOperation api_position = new TraderAPI.TOpenPositionOperation()
            {
                SymbolName = operation.SymbolName,
                PositionType = operation.PositionType,
                Volume = operation.Volume,
                TakeProfit = operation.TakeProfit,
                StopLoss = operation.StopLoss,
                TakeProfitByPips = operation.TakeProfitByPips,
                StopLossByPips = operation.StopLossByPips,
                LabelField = operation.Label,
                PositionId = operation.PositionId
            };
            // The API result code is returned unchanged; compare it with the API's error codes
            // rather than treating it as a position id.
            var result = m_APIPositions.Open(ref api_position, ref id, isJustCheck, isAsync);
            operation.PositionId = id;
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
        public int Modify(ref ModifyPositionOperation operation, bool isJustCheck = false, bool isAsync = false)
        {
            TraderAPI.TModifyPositionOperation api_position = new TraderAPI.TModifyPositionOperation()
            {
                PositionId = operation.PositionId,
                TakeProfit = operation.TakeProfit,
                StopLoss = operation.StopLoss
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
