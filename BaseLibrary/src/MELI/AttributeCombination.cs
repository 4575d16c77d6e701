namespace BaseLibrary.MELI
{
	/// <summary>
	/// One attribute value of a listing's variation; the program reads none of its fields.
	/// </summary>
	public class AttributeCombination
	{
	}
}
