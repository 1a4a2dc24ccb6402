/*
 * Holds the switch for sending the cancellation form, which the constructor turns on by default.
 */
using CustomerShop.Domain.Areas.Setup.Model;

namespace CustomerShop.Domain.Areas.CancellationForm.Model
{
    public class CancellationFormSetting : ISetting
    {
        public CancellationFormSetting()
        {
            EnableSendingCancellationForm = true;
        }

        public bool EnableSendingCancellationForm { get; set; }
    }
}
