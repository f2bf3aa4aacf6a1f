namespace VelveNix.BusinessLogic.Concepts
{
    /// <summary>
    /// Address of a person. Operator and Patient hold one, and IContactInfo exposes it; nothing
    /// reads a member of it yet.
    /// </summary>
    public class Address
    {
        public Address() { }
    }
}
