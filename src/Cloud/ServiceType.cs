namespace Cloud
{
	/// <summary> Which of the studio's cloud services a product talks to. </summary>
	public enum ServiceType
	{
		Real,
		Development,
		Test,
		Localhost,
	}
}
