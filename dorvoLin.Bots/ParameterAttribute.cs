namespace dorvoLin.Bots
{
	using System;

	/// <summary>
	/// Parameter attribute.
	/// </summary>
	public class ParameterAttribute : Attribute
	{
		/// <summary>
		/// Full name of parameter.
		/// </summary>
		public string FullName;
		/// <summary>
		/// Max value of parameter.
		/// </summary>
		public double MaxValue = 0;
		/// <summary>
		/// Min value of parameter.
		/// </summary>
		public double MinValue = 0;
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="fullName">Parameter full name.</param>
		public ParameterAttribute(string fullName)
		{
			// FullName is the only required argument. MinValue and MaxValue stay 0 unless they are
			// set as named arguments.
			this.FullName = fullName;
		}
	}
}
