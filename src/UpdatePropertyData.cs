/*
 * A view property that changed during an animation frame, and the method that applies it; the view
 * runs it once in its late update however often the property was marked.
 */
using System;

public class UpdatePropertyData
{
	public string propertyName;
	private Action _updateMethod;

	public UpdatePropertyData(string propertyName, Action updateMethod)
	{
		this.propertyName = propertyName;
		_updateMethod = updateMethod;
	}

	public void UpdateProperty()
	{
		if (_updateMethod != null)
			_updateMethod();
	}
}
