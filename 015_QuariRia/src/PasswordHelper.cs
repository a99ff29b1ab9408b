/*
 * Asks the user for a password and returns whether it was accepted. It loops, showing the password
 * dialog each time, until the input is blank (treated as cancel), the input is an LS password, the
 * caller's predicate accepts it, or the user cancels the error message.
 */
using de.BrileTia.Metro.Dialogs;
using de.BrileTia.UI;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace QuariRia
{
  static class PasswordHelper
  {
    public static bool EnterPassword(Predicate<string> valiedate)
    {
      // Uses the localized "password" string as the dialog title.
      return EnterPassword(AppEx.AppFindString("password"), valiedate);
    }

    [SuppressMessage("Minor Bug", "S2234:Parameter\'s names should match those of the method call\'s arguments", Justification = "Confirmed passwords are valide")]
    public static bool EnterPassword(string title, Predicate<string> valiedate)
    {
      //ENDLESS LOOP --> everytime the password is invalide
      while(true)
      {
        string enteredPassword = PasswortEingabeDialog.Show(title);
        //Canceled --> abort
        if(string.IsNullOrWhiteSpace(enteredPassword))
        {
          return false;
        }
        //Confirmed password(Lizenzserver/local)
        if(de.BrileTia.Core.Security.LSPassword.IsLSPassword(enteredPassword))
        {
          return true;
        }
        //Custom check
        if(valiedate(enteredPassword)==true)
        {
          return true;
        }

        //Invalide --> retry
        if(MetroMessageBox.Show(AppEx.AppFindString("invalidPassword"), AppEx.AppFindString("password"), MessageBoxButton.OKCancel, MessageBoxImage.Error)
          ==MessageBoxResult.Cancel)
        {
          return false;
        }
      }
    }
  }
}
