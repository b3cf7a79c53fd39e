/*
 * A side selector whose setFormattedText override writes no value text.
 */
namespace bounce
{
	public class AcceptSeasonSettings : SideSelectorPlus
	{
		protected override void setFormattedText()
		{
		}
	}
}
