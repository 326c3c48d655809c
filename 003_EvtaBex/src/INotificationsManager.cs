/*
 * Contract for posting a notification by id, with text and display and sound options.
 */
namespace EvtaBex
{
	public interface INotificationsManager
	{
		void Notify(int id, string text, bool isBigText, bool isPlaySound);
	}
}
