/*
 * An empty class whose parameterless constructor does nothing. It holds no values.
 */
namespace VelveNix.BusinessLogic.Concepts
{
    public class Enums
    {
        public Enums()
        {

        }

    }
}
