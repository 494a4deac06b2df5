/*
 * Request and answer for the account API password change; ChangePasswordData arrives inside the
 * FinishChangePassWordEvent message on success.
 */
namespace AppSoatVe.Authentication.Models
{
    public class ChangePasswordData
    {
        public int Status { get; set; }
        public string ErrorMsg { get; set; }
    }

    public class ChangePasswordInput
    {
        public string OldPassword { get; set; }

        public string NewPassword { get; set; }

        public string ConfirmPassword { get; set; }
    }
}
