/*
 * Holds an ItemCollection created with each instance, plus a shared static Styles slot that starts
 * null.
 */
namespace EvlaLix
{
    public class StyleClass
    {
        public static StyleClass Styles = null;
        private ItemCollection items = null;

        public StyleClass()
        {
            items = new ItemCollection();
        }


        public ItemCollection Items
        {
            get { return items; }
        }
    }

}
