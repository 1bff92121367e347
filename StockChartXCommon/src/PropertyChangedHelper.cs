/*
 * Extension helpers for INotifyPropertyChanged that name a property by a lambda such as () =>
 * this.Price. ChangeAndNotify stores a new field value and calls Notify, which reads the property
 * name and sender from the lambda's expression tree.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace StockChartXCommon {
	public static class PropertyChangedHelper
	{
		public static bool ChangeAndNotify<T>(this PropertyChangedEventHandler handler,
											  ref T field, T value, Expression<Func<T>> memberExpression)
		{
			// The default equality comparer decides. An equal value leaves the field unchanged,
			// raises no event and returns false.
			if(EqualityComparer<T>.Default.Equals(field, value)) return false;
			// The field is set before notifying, so listeners that read the property see the new
			// value.
			field = value;
			handler.Notify(memberExpression);
			return true;
		}

		public static void Notify<T>(this PropertyChangedEventHandler handler, Expression<Func<T>> memberExpression)
		{
			if(handler == null) {
				return;
			}

			Tuple<string, object> gotName = GetMemberName(memberExpression);
			handler(gotName.Item2, new PropertyChangedEventArgs(gotName.Item1));
		}

		public static Tuple<string, object> GetMemberName<T>(Expression<Func<T>> memberExpression)
		{
			if(memberExpression==null) {
				throw new ArgumentNullException("memberExpression");
			}

			MemberExpression body = memberExpression.Body as MemberExpression;
			if(body==null) {
				throw new ArgumentException("lambda must return a property");
			}

			// The sender is the object the member is read from. For () => this.Price that is a
			// constant, and compiling and invoking it gives the instance; any other owner throws.
			ConstantExpression ce = body.Expression as ConstantExpression;
			if(ce!=null) {
				object v = Expression.Lambda(ce).Compile().DynamicInvoke();
				return new Tuple<string, object>(body.Member.Name, v);
			}

			throw new ArgumentNullException("memberExpression");
		}

		public static string GetPropertyName<T>(Expression<Func<T>> memberExpression)
		{
			if(memberExpression==null) {
				throw new ArgumentNullException("memberExpression");
			}

			var expression = memberExpression.Body as MemberExpression;
			if(expression==null) {
				throw new ArgumentException("lambda must return a property");
			}

			return expression.Member.Name;
		}
	}
}
