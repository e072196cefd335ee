/*
 * Holds one object in Value. PropertyChanged fires with the name "Value" only when the new value
 * differs from the stored one by object.Equals, so assigning an equal value raises nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Garvanex.Mobile.Converters.MultibindingExtension
{
public sealed class InternalValue : INotifyPropertyChanged
{
	private object _value;

	public object Value
	{
		get { return _value; }
		set
		{
			if (!object.Equals(_value, value))
			{
				_value = value;
				OnPropertyChanged();
			}
		}
	}

	private void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	public event PropertyChangedEventHandler PropertyChanged;
}
}
