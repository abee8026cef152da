/*
 * Translates interface keys by trying a MultiLan manager loaded from an XML file first, then a
 * built-in Russian table, and finally an empty string. Initialize must run before Translate2 for
 * the file to be used; otherwise only the Russian table answers.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DistanceBetweenPoints.Common.MultilangManagerNS;

namespace DistanceBetweenPoints; // the distance tool's own localizer: other parts hold global classes of the same name

internal static class Localizer
{
	private static MultiLan.MultiLan multiLangManager;

	private static readonly Dictionary<MultiLangKey, string> multiLangRussian = new Dictionary<MultiLangKey, string>
	{
		{
			MultiLangKey.CaptionMeasurementBetweenTwoPoints,
			"Измерение расстояния между двумя точками"
		},
		{
			MultiLangKey.CbChain,
			"Цепь"
		},
		{
			MultiLangKey.LbDistance,
			"Расстояние:"
		},
		{
			MultiLangKey.LbHeight,
			"Высота:"
		},
		{
			MultiLangKey.LbLength,
			"Длина:"
		},
		{
			MultiLangKey.LbTotalDistance,
			"Общее расстояние:"
		},
		{
			MultiLangKey.TransactGrMeasure,
			"Измерение расстояния между двумя точками "
		}
	};

	public static void Initialize()
	{
		multiLangManager = new MultiLan.MultiLan(Path.Combine(GetLocalizationFilePath(), "Loclanaliz.xml"));
	}

	private static string GetLocalizationFilePath()
	{
		// Walks up from the assembly's folder, at most ten levels, to a folder named exactly data.
		// For example, C:\X\data\bin\Debug reaches data after two steps and yields
		// C:\X\data\localization; if no such folder is found, an empty path is returned.
		string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		int num = 0;
		while (num < 10)
		{
			string fileName = Path.GetFileName(directoryName);
			if (string.IsNullOrWhiteSpace(fileName))
			{
				return string.Empty;
			}
			if (!fileName.Equals("data"))
			{
				directoryName = Directory.GetParent(directoryName)?.FullName;
				if (string.IsNullOrWhiteSpace(directoryName))
				{
					return string.Empty;
				}
				num++;
				continue;
			}
			return Path.Combine(directoryName, "localization");
		}
		return string.Empty;
	}

	public static string Translate2(MultiLangKey multiLangKey)
	{
		// Blank translations count as missing and fall through to the Russian table.
		string input = multiLangManager?.Translate(multiLangKey.ToString());
		if (!string.IsNullOrWhiteSpace(input))
		{
			return input;
		}
		return GetRussian(multiLangKey);
	}

	private static string GetRussian(MultiLangKey multiLangKey)
	{
		if (!multiLangRussian.ContainsKey(multiLangKey))
		{
			return string.Empty;
		}
		return multiLangRussian[multiLangKey];
	}
}
