/*
 * Picks a list template for each grade row: a row whose DisciplineData.IsDuty is true gets
 * IsDutyDataTemplate, and any other row gets NotDutyDataTemplate. Both template properties are
 * assigned from outside this class.
 */
using CyleFen.Models.Dto.Request;
using Xamarin.Forms;

namespace CyleFen.CommonClass.TemplateSelector
{
    public class GradesSelector : DataTemplateSelector
    {

        /// <summary>
        /// Дисциплина без задолженности
        /// </summary>
        public DataTemplate NotDutyDataTemplate { get; set; }


        /// <summary>
        /// Дисциплина с задолженностью
        /// </summary>
        public DataTemplate IsDutyDataTemplate { get; set; }
            
       


        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The item must be a DisciplineData. Another type throws InvalidCastException, and
            // null throws NullReferenceException.
            if (!((DisciplineData)item).IsDuty)
            {
                return NotDutyDataTemplate;
            }
            else
            {

                return IsDutyDataTemplate;
            }
        }
    }
}
