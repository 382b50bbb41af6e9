using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZenbeFen.DtmManager.Environment.CommonExtensions
{
	/// <summary>
	/// Common extension methods for enumerated types.
	/// </summary>
	public static class EnumerationExtensions
	{
		#region Public Members

		/// <summary>
		/// Determines whether an enumeration contains the specified value.
		/// </summary>
		/// <typeparam name="T">The <see cref="Type"/> of <paramref name="value"/>.</typeparam>
		/// <param name="type">The enumeration to analyze.</param>
		/// <param name="value">The enumeration value in question.</param>
		/// <returns>true if <paramref name="type"/> contains the specified value; otherwise, false.</returns>
		public static bool Has<T>( this Enum type, T value )
		{
			try
			{
				// Both sides are unboxed as int, so only int-based enumerations work; others fail
				// the cast and give false. A zero value always counts as contained.
				return ( ( int )(object)type & ( int )(object)value ) == ( int )(object)value;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Determines whether the specified value matches the value of this enumeration.
		/// </summary>
		/// <typeparam name="T">The <see cref="Type"/> of <paramref name="value"/>.</typeparam>
		/// <param name="type">The enumeration to analyze.</param>
		/// <param name="value">The enumeration value to match.</param>
		/// <returns>true if the value matches the value of this enumeration; otherwise, false.</returns>
		public static bool Is<T>( this Enum type, T value )
		{
			try
			{
				// Only the underlying numbers are compared, so values of different enumeration
				// types with equal numbers match.
				return ( int )(object)type == ( int )(object)value;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Add the specified value to this enumerated value.
		/// </summary>
		/// <typeparam name="T">The <see cref="Type"/> of <paramref name="value"/>.</typeparam>
		/// <param name="type">The enumeration to analyze.</param>
		/// <param name="value">The enumeration value to add.</param>
		/// <returns>A value with <paramref name="value"/> added to <paramref name="type"/>.</returns>
		public static T Add<T>( this Enum type, T value )
		{
			try
			{
				// Bitwise OR of the two values; a failed int unboxing is rethrown as
				// ArgumentException.
				return ( T )(object)( ( int )(object)type | ( int )(object)value );
			}
			catch( Exception exception )
			{
				throw new ArgumentException( $"Could not append value from enumerated type '{typeof( T ).Name}'.", exception );
			}
		}

		/// <summary>
		/// Remove the specified value from this enumerated value.
		/// </summary>
		/// <typeparam name="T">The <see cref="Type"/> of <paramref name="value"/>.</typeparam>
		/// <param name="type">The enumeration to analyze.</param>
		/// <param name="value">The enumeration value to remove.</param>
		/// <returns></returns>
		public static T Remove<T>( this Enum type, T value )
		{
			try
			{
				// Clears the bits of value: 0b0110 less 0b0010 gives 0b0100.
				return ( T )(object)( ( int )(object)type & ~( int )(object)value );
			}
			catch( Exception exception )
			{
				throw new ArgumentException( $"Could not remove value from enumerated type '{typeof( T ).Name}'.", exception );
			}
		}

		/// <summary>
		/// Gets the text for an enumerated value using current enum resources.
		/// </summary>
		/// <typeparam name="T">The <see cref="Type"/> of <paramref name="value"/>.</typeparam>
		/// <param name="value">The enumerated value which text will be returned.</param>
		/// <returns>The text value of <paramref name="value"/>.</returns>
		public static string GetTextByValue<T>( this T value ) where T : struct
		{
			// Default binding flags return every public field; fields whose names are not member
			// names fail TryParse and are skipped.
			var members = typeof( T ).GetFields();
			foreach( var member in members )
			{
				if(!Enum.TryParse( member.Name, out T memberValue ))
					continue;

				var comparisonResults	= Comparer<T>.Default.Compare( memberValue, value );

				if( comparisonResults != 0 )
					continue;

				// Members with the same value but no attribute are skipped, so an alias that
				// carries the attribute can still supply the text.
				var attr	= member.GetCustomAttributes( typeof( TextValueAttribute ), false ).FirstOrDefault() as TextValueAttribute;

				if( attr != null )
					return attr.Text;
			}

			// Reached when no member with this value has a TextValueAttribute.
			throw new ArgumentException("Text for specified value is not found.");
		}

		/// <summary>
		/// Gets the value of an enumerated value converted from the specified text value.
		/// </summary>
		/// <typeparam name="T">The <see cref="Type"/> of <paramref name="text"/>.</typeparam>
		/// <param name="text">The text value to be converted to a value.</param>
		public static T GetValueByText<T>( string text ) where T : struct
		{
			var members = typeof( T ).GetFields();
			foreach( var member in members )
			{
				var attr	= member.GetCustomAttributes( typeof( TextValueAttribute ), false ).FirstOrDefault() as TextValueAttribute;
				// Matching ignores case using the invariant culture; the first field in reflection
				// order wins.
				if( attr != null && String.Compare( attr.Text, text, StringComparison.InvariantCultureIgnoreCase ) == 0 &&
					Enum.TryParse( member.Name, out T memberValue ) )
					return memberValue;
			}
			
			throw new ArgumentException( "Value with specified text is not found." );
		}

		/// <summary>
		/// Gets the value of an enumerated value converted from the specified text value or defaultValue if value is not found.
		/// </summary>
		/// <typeparam name="T">The <see cref="Type"/> of <paramref name="text"/> and <paramref name="defaultValue"/>.</typeparam>
		/// <param name="text">The text value to be converted to a value.</param>
		/// <param name="defaultValue">Default value which will be returned if <paramref name="text"/> is not found.</param>
		public static T GetValueByText<T>( string text, T defaultValue ) where T : struct
		{
			var members = typeof( T ).GetFields();
			foreach( var member in members )
			{
				var attr	= member.GetCustomAttributes( typeof( TextValueAttribute ), false ).FirstOrDefault() as TextValueAttribute;
				// Unlike the overload without a default, this match is exact and case-sensitive,
				// so a case difference returns defaultValue.
				if( attr != null && attr.Text == text && Enum.TryParse( member.Name,out T memberValue ) )
					return memberValue;
			}

			return defaultValue;
		}
		#endregion // Public Members

		/// <summary>
		/// Returns list of all <see cref="EnumerationItem{T}"/> from Enumeration.
		/// </summary>
		/// <typeparam name="T">The <see cref="Type"/> of the enumeration.</typeparam>
		public static IEnumerable<EnumerationItem<T>> GetEnumerationItems< T >() where T : struct
		{
			// The query is deferred, so Enum.GetValues and any missing-text ArgumentException only
			// surface when the result is enumerated.
			return
				from T value in Enum.GetValues( typeof( T ) ) 
				select GetEnumerationItem< T >( value );
		}

		/// <summary>
		/// Gets <see cref="EnumerationItem{T}"/> of value from Enumeration.
		/// </summary>
		/// <typeparam name="T">The <see cref="Type"/> of of an enumerated item.</typeparam>
		/// <param name="item">An enumerated value.</param>
		public static EnumerationItem<T> GetEnumerationItem< T >( this T item ) where T : struct
		{
			// Throws ArgumentException when item has no TextValueAttribute.
			return new EnumerationItem<T>( item, item.GetTextByValue());
		}
	}

	/// <summary>
	/// Common enumeration item.
	/// </summary>
	/// <typeparam name="T">The <see cref="Type"/> of <see cref="Value"/>.</typeparam>
	public class EnumerationItem<T> where T: struct
	{
		/// <summary>
		/// Creates instance of <see cref="EnumerationItem{T}"/>.
		/// </summary>
		/// <param name="value">Enumerated value of <see cref="EnumerationItem{T}"/>.</param>
		/// <param name="text">Text value of <see cref="EnumerationItem{T}"/>.</param>
		public EnumerationItem( T value, string text )
		{
			Value	= value;
			Text	= text;
		}

		/// <summary>
		/// Enumeration value.
		/// </summary>
		public T Value{ get; private set; }

		/// <summary>
		/// Enumeration text value.
		/// </summary>
		public string Text{ get; private set; }
	}
}
