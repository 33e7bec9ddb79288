/*
 * Stack-based pool that prebuilds count objects with the supplied factory. Whenever pop finds it
 * empty, it builds another batch of the same size.
 */
using System.Collections.Generic;

public class ObjectPool<T> where T : class
{
	public delegate T Func();
	
	private short count;
	private Func create_fn;
	private Stack<T> objects;
	
	public ObjectPool(short count, Func fn)
	{
		this.count = count;
		this.create_fn = fn;
        
		objects = new Stack<T>(this.count);
		allocate();
	}
	
	private void allocate()
	{
		for (int i = 0; i < count; i++)
		{
			this.objects.Push(create_fn());
		}
	}
	
	public T pop()
	{
		// With count 0 the refill adds nothing, and Stack.Pop then throws
		// InvalidOperationException.
		if (objects.Count <= 0) 
			allocate();
        
		return objects.Pop();
	}
	/// <summary>
	/// Nothing checks for duplicates here; pushing more than count objects just grows the stack.
	/// </summary>
	public void push(T obj)
	{
		objects.Push(obj);
	}
}
