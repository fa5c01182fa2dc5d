using TabTale.Publishing;
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Shows the parents' page, which the publisher's SDK serves as one of its locations.
	/// </summary>
	public class GameForParentButtonCommand : Command
	{
		[Inject]
		public ILocationManager locationManager { get; set; }

		public override void Execute ()
		{
			locationManager.Show(ApplicationLocation.ForParents);
		}
	}
}
