/*
 * Component that only holds a reference to one Trigger.
 */
namespace TorleVan.Trigger
{
	public class TriggerBehaviour : SGT_MonoBehaviour
	{
		public Trigger trigger;
	}
}
