/*
 * Read-only contact details: a name, an address, a phone number and an email, exposed only through
 * getters.
 */
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.BusinessLogic.Interfaces;

public interface IContactInfo
{
	public Name Name { get; }
	public Address Address { get; }
	public string PhoneNumber { get; }
	public string Email { get; }
}
