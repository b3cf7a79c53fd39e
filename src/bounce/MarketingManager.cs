/*
 * Scene singleton with no members of its own.
 */
namespace bounce
{
    public class MarketingManager : SceneSingleton<MarketingManager>
    {
    }
}
