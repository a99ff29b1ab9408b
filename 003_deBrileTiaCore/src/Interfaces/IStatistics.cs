/*
 * A statistics provider; the typed GetStatistic hides the one that returns object.
 */
namespace de.BrileTia.Core.Interfaces
{
	public interface IStatistics
	{
		object GetStatistic();
	}

	public interface IStatistics<out T> : IStatistics
	{
		new T GetStatistic();
	}
}
