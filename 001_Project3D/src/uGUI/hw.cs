// The callers (BoardObject) name the type in lower case.
#pragma warning disable CS8981
namespace uGUI
{
	/// <summary>
	/// A line id paired with the direction (0 to 5) it leaves a node in; BoardObject.SetData builds one per line
	/// of a node.
	/// </summary>
	public struct hw<T1, T2>
	{
		public T1 lineID;
		public T2 ID;

		public hw(T1 lineID, T2 ID)
		{
			this.lineID = lineID;
			this.ID = ID;
		}
	}
}
