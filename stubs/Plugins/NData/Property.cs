// Stand-in for NData's Property<T>: a bound value that tells its listeners when it changes.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EZData
{
	// What Context's host helpers read and write without knowing T.
	interface IBoundValue
	{
		object Value { get; }
		void SetText(string text);
	}

	public class Property<T> : IBoundValue
	{
		T mValue;

		public event NotifyPropertyChanged OnChange;

		public T GetValue() { return mValue; }

		public void SetValue(T value)
		{
			if (EqualityComparer<T>.Default.Equals(mValue, value)) return;
			mValue = value;
			if (OnChange != null) OnChange();
		}

		object IBoundValue.Value { get { return mValue; } }

		void IBoundValue.SetText(string text)
		{
			Type t = typeof(T);
			SetValue((T)(t.IsEnum ? Enum.Parse(t, text, true) : Convert.ChangeType(text, t, CultureInfo.InvariantCulture)));
		}
	}
}
