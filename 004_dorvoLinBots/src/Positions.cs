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
}
