using System;

/// <summary>
/// Class to handle the arguments being sent in StringProperty events
/// </summary>
public class StringPropertyChangedEventArgs : EventArgs
{
    public StringPropertyChangedEventArgs(string value)
    {
        Value = value;
    }

    public string Value { get; set; }
}

/// <summary>
/// General purpose string object so that events can easily be set handled
/// </summary>
public class StringProperty
{
    string _value;
    public string Value
    {
        get { return _value; }
        set
        {
            // Raises the event only when the value really changes; setting an equal string does
            // nothing.
            if (_value != value)
            {
                _value = value;
                if (PropertyChangedEvent != null)
                {
                    PropertyChangedEvent(this, new StringPropertyChangedEventArgs(_value));
                }
            }
        }
    }

    public event EventHandler<StringPropertyChangedEventArgs> PropertyChangedEvent;

    public StringProperty()
    {
        _value = string.Empty;
    }

    /// <summary>
    /// The constructor sets the field directly, so no event is raised and null is kept as given.
    /// </summary>
    public StringProperty(string value)
    {
        _value = value;
    }
}
