/*
 * Gives access to the SC_Cash.Strings.SR resources in this assembly; callers look up strings
 * through ResourceManager by key.
 */
using System.Resources;

namespace SC_Cash.Strings
{
	public static class SR
	{
		public static ResourceManager ResourceManager { get; } = new("SC_Cash.Strings.SR", typeof(SR).Assembly);
	}
}
