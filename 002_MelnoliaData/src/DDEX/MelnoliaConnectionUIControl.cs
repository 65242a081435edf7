/*
 * Connection dialog panel that mirrors the site's Melnolia connection string builder.
 * LoadProperties copies the database, host, port, user, password and Windows-authentication flag
 * into the controls. After that, leaving a text box or switching the authentication radio buttons
 * runs UpdateProperties. UpdateProperties writes the key named by the sender into the site's
 * properties and raises PropertyChanged. The code casts Site to MelnoliaConnectionProperties, so
 * the site must be one.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data.Framework;
using Microsoft.VisualStudio.Data.Services;

namespace Melnolia.Data.DDEX
{
   public partial class MelnoliaConnectionUIControl : DataConnectionUIControl
   {
      public MelnoliaConnectionUIControl()
      {
         InitializeComponent();
      }

      /// <summary>
      /// Fills the boxes from the builder, then setIntegratedSecurity enables or disables the
      /// credential boxes and writes the flag and credentials straight back to the site.
      /// </summary>
      public override void LoadProperties()
      {
         base.LoadProperties();
         base.Validate();
         Melnolia.Data.MelnoliaClient.MelnoliaConnectionStringBuilder builder =
             ((MelnoliaConnectionProperties)this.Site).ConnectionStringBuilder;

         textBoxDatabase.Text = builder.Database;
         textBoxHost.Text = builder.Host;
         textBoxPort.Text = builder.Port.ToString();
         textBoxUser.Text = builder.User;
         textBoxPassword.Text = builder.Password;

         setIntegratedSecurity(builder.IntegratedSecurity);
      }

      /// <summary>
      /// Checking one radio button unchecks the other, and CheckedChanged fires only on a change.
      /// The nested call from the handler therefore finds the same state and ends.
      /// </summary>
      private void setIntegratedSecurity(bool bSet)
      {
         rdWindowsAuthentication.Checked = bSet;
         rdMelnoliaAuthentication.Checked = !bSet;

         labelUser.Enabled = !bSet;
         labelPassword.Enabled = !bSet;
         textBoxUser.Enabled = !bSet;
         textBoxPassword.Enabled = !bSet;

         if (bSet)
         {
            UpdateProperties(rdWindowsAuthentication, null);
         }
         else
         {
            UpdateProperties(rdMelnoliaAuthentication, null);
         }
      }

      private Melnolia.Data.MelnoliaClient.MelnoliaConnectionStringBuilder Builder
      {
         get { return ((MelnoliaConnectionProperties)this.Site).ConnectionStringBuilder; }
      }

      /// <summary>
      /// The sender picks the key: a TextBox names it by its Tag, and a RadioButton means
      /// IntegratedSecurity.
      /// </summary>
      private void UpdateProperties(object sender, EventArgs e)
      {
         MelnoliaConnectionProperties siteProps =
             ((MelnoliaConnectionProperties)this.Site);

         try
         {
            string propertyName = string.Empty;
            if (sender is TextBox)
            {
               TextBox t = (TextBox)sender;
               propertyName = t.Tag as string;

               // Disabled boxes, which are the credentials under Windows authentication, have
               // their key removed so no user or password stays among the site's properties.
               if (!t.Enabled)
               {
                  if (siteProps.ContainsKey(propertyName))
                     siteProps.Remove(propertyName);
               }
               else
               {
                  if (!siteProps.ContainsKey(propertyName))
                     siteProps.Add(propertyName, t.Text);
                  else
                     siteProps[propertyName] = t.Text;

                  // A port stored without an exception clears any earlier port error.
                  if (propertyName == "Port")
                  {
                     errorProvider1.SetError(labelPort, "");
                     siteProps.IsPortValid = true;
                  }
                  
               }
            }
            else if (sender is RadioButton)
            {
               propertyName = "IntegratedSecurity";

               if (rdWindowsAuthentication.Checked)
               {
                  if (!siteProps.ContainsKey(propertyName))
                     siteProps.Add(propertyName, true);
                  else
                     siteProps[propertyName] = true;

               }
               else
               {
                  // Melnolia authentication removes the key rather than storing false.
                  if (siteProps.ContainsKey(propertyName))
                     siteProps.Remove(propertyName);
               }

               // Update auth settings no matter what to make sure credentials don't get clobbered by built-in VS connection string cache.
               UpdateProperties(textBoxUser, null);
               UpdateProperties(textBoxPassword, null);
            }

            if (propertyName != string.Empty)
                  siteProps.OnPropertyChanged(propertyName);

         }
         catch (FormatException ex)
         {
            // Either exception marks the port invalid and shows its message next to labelPort.
            siteProps.IsPortValid = false;
            errorProvider1.SetError(labelPort, ex.Message);
         }
         catch (System.OverflowException ex)
         {
            siteProps.IsPortValid = false;
            errorProvider1.SetError(labelPort, ex.Message);
         }
      }


      /// <summary>
      /// Only the button that became checked acts, so one switch calls setIntegratedSecurity once.
      /// </summary>
      private void rdWindowsAuthentication_CheckedChanged(object sender, EventArgs e)
      {
         if (rdWindowsAuthentication.Checked)
            setIntegratedSecurity(true);
      }

      private void rdMelnoliaAuthentication_CheckedChanged(object sender, EventArgs e)
      {
         if (rdMelnoliaAuthentication.Checked)
            setIntegratedSecurity(false);
      }
   }
}
