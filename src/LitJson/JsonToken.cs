/*
 * Names JSON token kinds: structure markers, property names, scalars and null.
 */
using System;


namespace LitJson
{
	public enum JsonToken
	{
		None,

		ObjectStart,
		PropertyName,
		ObjectEnd,

		ArrayStart,
		ArrayEnd,

		Int,
		Long,
		Double,

		String,

		Boolean,
		Null
	}
}
