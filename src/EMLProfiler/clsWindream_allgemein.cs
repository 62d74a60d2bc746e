/*
 * Declares an empty class that has no fields or methods.
 */
namespace DigitalData.EMLProfiler
{
	public class clsWindream_allgemein
	{
	}
}
