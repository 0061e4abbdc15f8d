/*
 * Chooses the chat bubble template for each list item: Xamarin.Forms calls OnSelectTemplate, which
 * compares the item's TypeInbox with "date" and then with the incoming and outgoing constants in
 * turn, returning the matching template property. The five template properties have no defaults,
 * so they need to be assigned before the list shows items.
 */
using CyleFen.Constants;
using CyleFen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyleFen.CommonClass.TemplateSelector
{
    /// <summary>
    /// Picks a chat bubble template from Message.TypeInbox.
    /// </summary>
    public class ChatSelector : DataTemplateSelector
    {

        /// <summary>
        /// Returned for OutNotViewMessage and for null items.
        /// </summary>
        public DataTemplate OutMessage0 { get; set; }

        public DataTemplate OutMessage1 { get; set; }

        public DataTemplate InMessage0 { get; set; }

        public DataTemplate InMessage1 { get; set; }
        /// <summary>
        /// Used when TypeInbox is the literal "date", which is checked before any other type.
        /// </summary>
        public DataTemplate DateMessage { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item == null)
            {
                // A null item gets the outgoing unread template.
                return OutMessage0;
            }


            var tempItem = item as Message;



            // Throws NullReferenceException if the item is not a Message.
            if (tempItem.TypeInbox == "date")
            {
                return DateMessage;
            }
            else
            {
                // String == is ordinal and case-sensitive, so a type that differs only in case
                // falls through to OutMessage1.
                if (tempItem.TypeInbox == CustomTypeOfMessage.InNotViewMessage)
                {
                    return InMessage0;
                }
                else
                {
                    if (tempItem.TypeInbox == CustomTypeOfMessage.InViewMessage)
                    {
                        return InMessage1;
                    }
                    else
                    {
                        if (tempItem.TypeInbox == CustomTypeOfMessage.OutNotViewMessage)
                        {
                            return OutMessage0;
                        }
                        else
                        {
                            // Any type not matched above, including "out1", uses this template.
                            return OutMessage1;
                        }
                    }
                }

            }
        }

    }                           
}
