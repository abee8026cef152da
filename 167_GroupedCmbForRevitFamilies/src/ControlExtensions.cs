/*
 * Loads XAML markup into a UserControl from a resource named by a relative URI. The resource
 * stream is opened through Application.GetResourceStream, and a public static XamlReader method
 * named via ResourceStrings is invoked with the stream, a parser context and the control. Any
 * exception is caught and the method returns normally.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace GroupedCmbForRevitFamilies;

public static class ControlExtensions
{
	public static void LoadViewFromUri(this UserControl userControl, string baseUri)
	{
		try
		{
			Uri uri = new Uri(baseUri, UriKind.Relative);
			Stream stream = ((System.Windows.Resources.StreamResourceInfo)typeof(Application).GetMethod("GetResourceStream", BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[1] { uri })).Stream;
			// The URI is resolved against WPF's internal pack application base URI, so relative
			// references inside the markup resolve against the application.
			Uri packUri = new Uri((Uri)typeof(BaseUriHelper).GetProperty("PackAppBaseUri", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null, null), uri);
			ParserContext parserContext = new ParserContext
			{
				BaseUri = packUri
			};
			typeof(XamlReader).GetMethod(ResourceStrings.GetString(6857), BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[4] { stream, parserContext, userControl, true });
		}
		catch (Exception)
		{
		}
	}
}
