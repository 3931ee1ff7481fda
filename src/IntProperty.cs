using System;

/// <summary>
/// Event args for changes in the int property
/// </summary>
public class IntPropertyChangedEventArgs : EventArgs
{
    public int Value;

    public IntPropertyChangedEventArgs(int value)
    {
        Value = value;
    }
}

/// <summary>
/// A simple int class with an event on change to its value
/// </summary>
public class IntProperty
{
    /// <summary>
    /// Raised only when the value actually changes. Assigning the same value raises nothing.
    /// </summary>
    public event EventHandler<IntPropertyChangedEventArgs> PropertyChangedEvent;

    private int _value;

    public IntProperty()
    {
        _value = 0;
    }

    /// <summary>
    /// Sets the starting value without raising the event.
    /// </summary>
    public IntProperty(int value)
    {
        _value = value;
    }

    public int Value
    {
        get { return _value; }
        set 
        {   
            if (_value != value)
            {
                // Update value
                _value = value;

                // Call event
                if (PropertyChangedEvent != null)
                    PropertyChangedEvent(this, new IntPropertyChangedEventArgs(_value));
            }
        }
    }

}
