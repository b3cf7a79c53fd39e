// Stand-in for Steamworks.NET's controller queries (SteamInput): with no Steam running there is
// no controller, so every handle is 0 and its type is unknown.
namespace Steamworks
{
    public struct InputHandle_t { }

    public enum ESteamInputType
    {
        k_ESteamInputType_Unknown,
        k_ESteamInputType_PS4Controller,
        k_ESteamInputType_PS5Controller,
        k_ESteamInputType_SwitchProController,
    }

    public static class SteamInput
    {
        public static InputHandle_t GetControllerForGamepadIndex(int nIndex) { return default; }
        public static ESteamInputType GetInputTypeForHandle(InputHandle_t inputHandle) { return ESteamInputType.k_ESteamInputType_Unknown; }
    }
}
