namespace BaseLibrary.MELI
{
	/// <summary>
	/// A listing's status, as Enums.GetStatus reads it.
	/// </summary>
	public enum Status
	{
		NotYetActive,
		PaymentRequired,
		Paused,
		Active,
		Closed,
		UnderReview,
		Inactive
	}
}
