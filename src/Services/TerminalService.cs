/*
 * Opens a PC/SC context on each call, takes the first reader it lists as the current terminal, and
 * releases the context at the end of the call.
 */
using System.Linq;
using Contracts.Services;
using PCSC;

namespace SC_Cash.Services
{
	public class TerminalService : ITerminalService
	{
		private readonly IContextFactory contextFactory;

		public TerminalService(IContextFactory contextFactory)
		{
			this.contextFactory = contextFactory;
		}
		public string CurrentTerminal { get; private set; }

		/// <summary>The first listed reader becomes the current terminal.</summary>
		public bool IntializeReader()
		{
			using var context = contextFactory.Establish(SCardScope.System);
			// When the reader list is empty, CurrentTerminal becomes null and the method returns
			// false; any earlier terminal is overwritten either way.
			CurrentTerminal = context.GetReaders().FirstOrDefault();
			return CurrentTerminal != null;
		}
	}
}
