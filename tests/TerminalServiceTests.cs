/*
 * Checks that IntializeReader takes the first reader the PC/SC context lists, and that it returns
 * false when no reader is listed.
 */
using System;
using PCSC;
using SC_Cash.Services;
using Xunit;

namespace SC_Cash.Tests
{
	public class TerminalServiceTests
	{
		[Fact]
		public void IntializeReaderTakesTheFirstListedReader()
		{
			var terminalService = new TerminalService(new ContextFactory());
			// The test supplies two reader names separated by a semicolon and expects the first
			// one.
			Environment.SetEnvironmentVariable("PCSC_READERS", "ACS ACR122 0;Second");
			Assert.True(terminalService.IntializeReader());
			Assert.Equal("ACS ACR122 0", terminalService.CurrentTerminal);

			// With the variable cleared, the test expects no reader to be found.
			Environment.SetEnvironmentVariable("PCSC_READERS", null);
			Assert.False(terminalService.IntializeReader());
		}
	}
}
