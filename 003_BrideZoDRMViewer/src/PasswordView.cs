using System.Security;
using System.Windows.Forms;
using BrideZo;

namespace BrideZo_DRM_Viewer
{
    /// <summary>Asks for a document's password through BrideZo's password prompt.</summary>
    public class PasswordView
    {
        /// <summary>The password typed, or null when the prompt is cancelled.</summary>
        public SecureString GetPassword()
        {
            var prompt = new PasswordPromptView();
            if (prompt.ShowPasswordPrompt("") != DialogResult.OK)
                return null;
            var password = new SecureString();
            foreach (var c in prompt.password)
                password.AppendChar(c);
            password.MakeReadOnly();
            return password;
        }
    }
}
