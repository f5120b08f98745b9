/*
 * Pairs a value of any type with a start and end position, marking a span of text.
 */
using System;

public class UITextAttribute<ValueType>
{
	public int startPosition = 0;
	public int endPosition = 0;
	public ValueType value = default(ValueType);

	public UITextAttribute(Int32 _startPosition, Int32 _endPosition, ValueType _value)
	{
		this.startPosition = _startPosition;
		this.endPosition = _endPosition;
		this.value = _value;
	}
}
