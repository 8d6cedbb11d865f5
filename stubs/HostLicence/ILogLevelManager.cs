// Stand-in for the host program's licence service, which this program does not hold. The
// interface is what the editors' connect button asks; the stand-in always refuses.
namespace ZENVAREL.Services
{
	public interface ILogLevelManager
	{
		bool IsEnabled();
	}

	/// <summary>
	/// Refuses always: no licence is granted without the host.
	/// </summary>
	public sealed class UnlicensedLogLevelManager : ILogLevelManager
	{
		public bool IsEnabled()
		{
			return false;
		}
	}
}
