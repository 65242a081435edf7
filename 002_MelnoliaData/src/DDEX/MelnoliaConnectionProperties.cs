/*
 * Connection properties for the Visual Studio data designer, read through the Melnolia connection
 * string builder. The connection dialog writes keys into them and reports port errors through
 * IsPortValid, which raises PropertyChanged for Port.
 */
using System;
using System.ComponentModel;
using Microsoft.VisualStudio.Data.Framework.AdoDotNet;
using Melnolia.Data.MelnoliaClient;

namespace Melnolia.Data.DDEX
{
   public class MelnoliaConnectionProperties :
      AdoDotNetConnectionProperties
   {
      public MelnoliaConnectionStringBuilder ConnectionStringBuilder
      {
         // This is null when the base builder is not a MelnoliaConnectionStringBuilder.
         get { return base.ConnectionStringBuilder as MelnoliaConnectionStringBuilder; }
      }

      protected override void OnSiteChanged(EventArgs e)
      {
         base.OnSiteChanged(e);
         ConnectionStringBuilder.BrowsableConnectionString = false;
      }

      private bool m_isValidPort = true;
      
      /// <summary>
      /// Setting it, to true or false, raises PropertyChanged for "Port" so the designer rechecks
      /// that field.
      /// </summary>
      internal bool IsPortValid
      {
         get { return m_isValidPort; }
         set
         {
            m_isValidPort = value;
            OnPropertyChanged("Port");
         }
      }

      internal void OnPropertyChanged(string prop)
      {
         OnPropertyChanged(new PropertyChangedEventArgs(prop));
      }

      /// <summary>
      /// Shows the builder's whole connection string.
      /// </summary>
      public override string ToDisplayString()
      {
         return this.ConnectionStringBuilder.ConnectionString;
      }
   }
}
