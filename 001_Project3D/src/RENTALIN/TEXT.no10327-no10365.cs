/*
 * Declares static string slots on the partial class TEXT. Any code can read them, but only code
 * inside TEXT, in any of its partial parts, can assign them. Each one reads as null until such
 * code sets it.
 */
namespace RENTALIN {
	public partial class TEXT {
		// Slots of the range no10296-no10898 that the code reads and no other part declares.
		public static string no10327{ get; private set; }
		/// <summary>
		/// Being static, each value is one per program run and is shared by every reader; TEXT
		/// instances do not have their own copies.
		/// </summary>
		public static string no10328{ get; private set; }
		public static string no10329{ get; private set; }
		public static string no10330{ get; private set; }
		public static string no10331{ get; private set; }
		public static string no10332{ get; private set; }
		public static string no10333{ get; private set; }
		public static string no10334{ get; private set; }
		public static string no10335{ get; private set; }
		public static string no10336{ get; private set; }
		public static string no10337{ get; private set; }
		public static string no10338{ get; private set; }
		public static string no10339{ get; private set; }
		public static string no10340{ get; private set; }
		public static string no10341{ get; private set; }
		public static string no10342{ get; private set; }
		public static string no10343{ get; private set; }
		public static string no10344{ get; private set; }
		public static string no10345{ get; private set; }
		public static string no10346{ get; private set; }
		public static string no10347{ get; private set; }
		public static string no10348{ get; private set; }
		public static string no10349{ get; private set; }
		public static string no10350{ get; private set; }
		public static string no10351{ get; private set; }
		public static string no10352{ get; private set; }
		public static string no10353{ get; private set; }
		public static string no10354{ get; private set; }
		public static string no10355{ get; private set; }
		public static string no10356{ get; private set; }
		public static string no10357{ get; private set; }
		public static string no10358{ get; private set; }
		public static string no10359{ get; private set; }
		public static string no10360{ get; private set; }
		public static string no10361{ get; private set; }
		public static string no10364{ get; private set; }
		/// <summary>
		/// A reader that uses one of these before it is set gets null, so string.Format shows it as
		/// empty while .Length throws.
		/// </summary>
		public static string no10365{ get; private set; }
	}
}
