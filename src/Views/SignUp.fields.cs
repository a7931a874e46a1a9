/*
 * Declares, on the sign-up page, the fields for its named controls: the entries for name, unique
 * id, email, password, password confirmation and two security answers, each with a warning label,
 * plus the security-question labels, the login tap recognizer and the sign-up button.
 */
using FenleRen.Renderers;
using Sharpnado.MaterialFrame;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class SignUp
    {
        StackLayout StackSignUp;
        MaterialFrame SharpnadoFrame;
        Label LabelTitlePage;
        BorderlessEntry EntName;
        Label NameWarning;
        BorderlessEntry EntUniqID;
        Label UniqIDWarning;
        BorderlessEntry EntEmail;
        Label EmailWarning;
        BorderlessEntry EntPassword;
        Label PasswordWarning;
        BorderlessEntry EntConfirmPassword;
        Label PasswordConfirmWarning;
        Label SecurityQ1;
        Label SecurityQ1Warning;
        BorderlessEntry RespSecurityQ1;
        Label RespSecurityQ1Warning;
        Label SecurityQ2;
        Label SecurityQ2Warning;
        BorderlessEntry RespSecurityQ2;
        Label RespSecurityQ2Warning;
        TapGestureRecognizer LblLogin;
        Button btnSignUp1;
    }
}
