/*
 * Login form data whose annotations make both fields required and reject empty strings, and which
 * mark the password as password input.
 */
using System.ComponentModel.DataAnnotations;

namespace ZenvoLix.Models
{
    public class LoginFormModel
    {
        [Required (AllowEmptyStrings = false,ErrorMessage = "User Name Required" )]
        [Display (Name = "User Name")]
        public string UserName { get; set; }
        
        [Required (AllowEmptyStrings = false, ErrorMessage = "Password Required")]
        [Display (Name = "Password")]
        [DataType (DataType.Password)]
        public string Password {  get; set; }
    }
}
