/*
 * Declares the reflection data kept for a mapped member (the member, whether it is a field, and
 * its type), plus delegates that import, export and create JSON wrappers.
 */
using System;
using System.Reflection;



namespace LitJson
{
	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool       IsField;
		public Type       Type;
	}


    internal delegate object ImporterFunc (object input);
    delegate void ExporterFunc (object obj, JsonWriter writer);

    public delegate TValue ImporterFunc<TJson,TValue> (TJson input);
    public delegate void ExporterFunc<T> (T obj, JsonWriter writer);

    public delegate IJsonWrapper WrapperFactory ();
}
