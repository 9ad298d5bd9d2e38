namespace dorvoLin.Bots
{
	using System;
	
	using TraderAPI;

	/// <summary>
	/// Bar object class.
	/// </summary>
	public class Bar
	{
		/// <summary>
		/// Bar.
		/// </summary>
		private TBar barData;

		/// <summary>
		/// Open price of candlestick.
		/// </summary>
		public double Open {
			get {
				return this.mBar.Open;
			}
			// Setters change only this wrapper's copy of the bar; nothing is written back through
			// the terminal API.
			set {
				// The bar is copied, changed and stored again because, if TBar is a value type,
				// assigning a field through the mBar property would change only a temporary copy.
				// The other setters follow the same pattern.
				TBar changed = this.mBar;
				changed.Open = value;
				this.mBar = changed;
			}
		}

		/// <summary>
		/// High of candlestick.
		/// </summary>
		public double High {
			get {
				return this.mBar.High;
			}
			set {
				TBar changed = this.mBar;
				changed.High = value;
				this.mBar = changed;
			}
		}

		/// <summary>
		/// Low of candlestick.
		/// </summary>
		public double Low {
			get {
				return this.mBar.Low;
			}
			set {
				TBar changed = this.mBar;
				changed.Low = value;
				this.mBar = changed;
			}
		}

		/// <summary>
		/// Close of candlestick.
		/// </summary>
		public double Close {
			get {
				return this.mBar.Close;
			}
			set {
				TBar changed = this.mBar;
				changed.Close = value;
				this.mBar = changed;
			}
		}

		/// <summary>
		/// Volume of candlestick.
		/// </summary>
		public int Volume {
			get {
				return this.mBar.Volume;
			}
			set {
				TBar changed = this.mBar;
				changed.Volume = value;
				this.mBar = changed;
			}
		}

		/// <summary>
		/// Time of candlestick.
		/// </summary>
		public DateTime Time {
			get {
				return this.mBar.Time;
			}
			set {
				TBar changed = this.mBar;
				changed.Time = value;
				this.mBar = changed;
			}
		}

		/// <summary>
		/// Bar property.
		/// </summary>
		/// <value>The bar.</value>
		private TBar mBar {
			get {
				return this.barData;
			}
			set {
				this.barData = value;
			}
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="dorvoLin.Bots.Bar"/> class.
		/// </summary>
		/// <param name="value">Bar structure.</param>
		public Bar(TBar value)
		{
			// The wrapper keeps the structure it is given; later API calls do not refresh it.
			this.mBar = value;
		}
	}

	/// <summary>
	/// Bar collection object class.
	/// </summary>
	public class Bars
	{
		/// <summary>
		/// Bar collection.
		/// </summary>
		private IBars APIBars;

		/// <summary>
		/// Initializes a new instance of the <see cref="dorvoLin.Bots.Bars"/> class.
		/// </summary>
		/// <param name="bars">Bar API.</param>
		public Bars(IBars bars)
		{
			this.APIBars = bars;
		}
		
		/// <summary>
		/// Loads info about candlesticks to Bars.
		/// </summary>
		/// <returns>The select.</returns>
		/// <param name="symbolName">Symbol name.</param>
		/// <param name="timeFrame">Time frame.</param>
		/// <param name="count">Bars count to load.</param>
		/// <param name="bars">Candlestick array.</param>
		public int Select(string symbolName, TimeFrame timeFrame, int count, out Bar[] bars)
		{
			// One buffer is reused for every item and filled by GetItem before each Bar is built
			// from it.
			TBar bar = new TBar();
			// The timeframe enum is passed as its integer value. A result of 0 is the only value
			// treated as success below.
			int result = this.APIBars.Select(symbolName, (int)timeFrame, count);

			// The array is sized from Count after the call, so on a non-zero result it can have
			// entries that all stay null.
			bars = new Bar[this.APIBars.Count];

			if (result == 0)
				for (int i = 0; i < this.APIBars.Count; i++)
				{
					this.APIBars.GetItem(i, ref bar);
					bars[i] = new Bar(bar);
				}

			// The API's result code is returned as is; callers must check it before using the
			// array.
			return result;
		}

		/// <summary>
		/// Gets the open.
		/// </summary>
		/// <returns>The open.</returns>
		/// <param name="symbolName">Symbol name.</param>
		/// <param name="timeFrame">Time frame.</param>
		/// <param name="shift">Shift.</param>
		public double Open(string symbolName, TimeFrame timeFrame, int shift)
		{
			// The last argument picks the field: 0 time, 1 open, 2 high, 3 low, 4 close, 5 volume,
			// as used by the methods of this class.
			return this.APIBars.GetValueByType(symbolName, (int)timeFrame, shift, (int)ValueType.Open);
		}

		/// <summary>
		/// Gets the high.
		/// </summary>
		/// <returns>The high.</returns>
		/// <param name="symbolName">Symbol name.</param>
		/// <param name="timeFrame">Time frame.</param>
		/// <param name="shift">Shift.</param>
		public double High(string symbolName, TimeFrame timeFrame, int shift)
		{
			return this.APIBars.GetValueByType(symbolName, (int)timeFrame, shift, (int)ValueType.High);
		}

		/// <summary>
		/// Gets the low.
		/// </summary>
		/// <returns>The low.</returns>
		/// <param name="symbolName">Symbol name.</param>
		/// <param name="timeFrame">Time frame.</param>
		/// <param name="shift">Shift.</param>
		public double Low(string symbolName, TimeFrame timeFrame, int shift)
		{
			return this.APIBars.GetValueByType(symbolName, (int)timeFrame, shift, (int)ValueType.Low);
		}

		/// <summary>
		/// Gets the close.
		/// </summary>
		/// <returns>The close.</returns>
		/// <param name="symbolName">Symbol name.</param>
		/// <param name="timeFrame">Time frame.</param>
		/// <param name="shift">Shift.</param>
		public double Close(string symbolName, TimeFrame timeFrame, int shift)
		{
			return this.APIBars.GetValueByType(symbolName, (int)timeFrame, shift, (int)ValueType.Close);
		}

		/// <summary>
		/// Gets the volume.
		/// </summary>
		/// <returns>The volume.</returns>
		/// <param name="symbolName">Symbol name.</param>
		/// <param name="timeFrame">Time frame.</param>
		/// <param name="shift">Shift.</param>
		public int Volume(string symbolName, TimeFrame timeFrame, int shift)
		{
			// Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4. It throws
			// OverflowException outside the int range.
			return Convert.ToInt32(this.APIBars.GetValueByType(symbolName, (int)timeFrame, shift, (int)ValueType.Volume));
		}

		/// <summary>
		/// Gets the time.
		/// </summary>
		/// <returns>The time.</returns>
		/// <param name="symbolName">Symbol name.</param>
		/// <param name="timeFrame">Time frame.</param>
		/// <param name="shift">Shift.</param>
		public DateTime Time(string symbolName, TimeFrame timeFrame, int shift)
		{
			double oaDate = this.APIBars.GetValueByType(symbolName, (int)timeFrame, shift, (int)ValueType.Time);

			// The time comes back as an OLE Automation date: whole days from 30 December 1899 plus
			// the fraction of a day, so 1.5 is 31 December 1899 at noon. FromOADate throws
			// ArgumentException for values outside its range.
			return DateTime.FromOADate(oaDate);
		}
	}
}
