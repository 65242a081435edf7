using System.Diagnostics;
using System.ComponentModel;

namespace GardeLix.ViewModel
{
	/// <summary>
	/// Base for view models that notify bindings of property changes.
	/// </summary>
	public abstract class PropertyNotifyBase : INotifyPropertyChanged
	{
		/// <summary>
		///     Raised when a property on this object has a new value.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		///     Gets the name of the object for display to the user.
		/// </summary>
		public virtual string DisplayName { get; private set; }

		/// <summary>
		///     Initializes a new instance of <see cref="PropertyNotifyBase"/>.
		/// </summary>
		/// <param name="displayname">the displayname of item.</param>
		protected PropertyNotifyBase(string displayname)
		{
			DisplayName = displayname;
		}

		/// <summary>
		///     Looks up the public property with the specified
		///     name on this object. This method does not exist
		///     in a Release build.
		/// </summary>
		[Conditional("DEBUG")]
		[DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
			if (VBA.Model != null && VBA.Model.Bootstrapper != null)
			{
				if (string.IsNullOrEmpty(propertyName))
				{
					return;
				}
			}

			// The name indexer returns null, rather than throwing, for a property that does not
			// exist.
			PropertyDescriptor property = TypeDescriptor.GetProperties(this)[propertyName];
		}

		/// <summary>
		///     Raises this object's PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">the property has a new value.</param>
		protected virtual void RaisePropertyChangedEvent(string propertyName)
		{
			// Copying to a local means a subscriber removed between the null check and the call
			// cannot cause a null invocation.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}
	}
}
