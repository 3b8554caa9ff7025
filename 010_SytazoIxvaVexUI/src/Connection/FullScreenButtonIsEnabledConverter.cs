/*
 * Combines three bindings to decide whether the full-screen button is enabled. It returns false
 * while fetching or when neither hotspot nor local network exists, and true for any other input,
 * including wrong counts or non-bool values.
 */
using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Windows.Data;

namespace Sytazo.IxvaVex.UI.Connection
{
	public class FullScreenButtonIsEnabledConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// 此处仅逻辑静态，可以不进行参数检查
			if (values.Length == 3)
			{
				if (values[0] is bool isHasHotSpot &&
				    values[1] is bool isHasLocalNetwork &&
				    values[2] is bool isFetching)
				{
					if (isFetching)
					{
						return false;
					}

					if (!isHasHotSpot && !isHasLocalNetwork)
					{
						return false;
					}
				}
			}

			return true;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
