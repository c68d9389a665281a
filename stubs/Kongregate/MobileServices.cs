// Stand-in for the Kongregate SDK's Mobile services: the Kongregate window, which signs a stand-in account in.
namespace Kongregate.Api
{
	public class MobileServices
	{
		private KongregateAPI m_api;

		internal MobileServices(KongregateAPI api)
		{
			m_api = api;
		}

		public void ButtonSetNativeRendering(bool enabled)
		{
		}

		// A guest signs in as UserServices.windowUserId / windowUsername, which sends the auth-changed event.
		public void OpenKongregateWindow()
		{
			m_api.SendEvent("KONG_API_EVENT_OPENING_KONGREGATE");
			if (m_api.Services.IsGuest())
			{
				m_api.SendEvent("KONG_API_EVENT_GAME_AUTH_TOKEN_CHANGED", () => m_api.Services.SignIn(UserServices.windowUserId, UserServices.windowUsername));
			}
			m_api.SendEvent("KONG_API_EVENT_CLOSED_KONGREGATE");
		}
	}
}
