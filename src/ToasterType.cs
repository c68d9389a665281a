/// <summary>
/// Kinds of toaster message.
/// </summary>
public enum ToasterType
{
	InvestmentBonus
}
