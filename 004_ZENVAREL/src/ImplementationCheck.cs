namespace ZENVAREL.Services
{
	/// <summary>
	/// Checks that the licence service is the host's own: the host's assemblies are strong-named,
	/// and no assembly of this program is, so no class of this program passes.
	/// </summary>
	public static class ImplementationCheck
	{
		public static bool IsGenuine(ILogLevelManager Manager)
		{
			var abyToken = Manager?.GetType().Assembly.GetName().GetPublicKeyToken();
			return abyToken != null && abyToken.Length > 0;
		}
	}
}
