/*
 * Implements ICardDataService, which declares no members, as an empty class.
 */
using Contracts.Services;

namespace SC_Cash.Services
{
	public class CardDataService : ICardDataService
	{
	}
}
