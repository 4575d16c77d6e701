namespace BaseLibrary.MELI
{
	/// <summary>
	/// One of a user's addresses; the program reads none of its fields.
	/// </summary>
	public class Address
	{
	}
}
