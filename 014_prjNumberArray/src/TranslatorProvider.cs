/*
 * Lazily creates one shared MultiLan translator from ru.xml in a Resource folder beside the
 * assembly, or beside its parent folder when that is missing. GetTranslator triggers creation;
 * Translate only works after it has run once.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;

internal static class TranslatorProvider
{
		private static MultiLan.MultiLan translator;
		private static readonly object SyncRoot = RuntimeHelpers.GetObjectValue(new object());

		public static MultiLan.MultiLan GetTranslator()
		{
			MultiLan.MultiLan result;
			if (translator == null)
			{
				Initialize();
			}
			result = translator;
			return result;
		}

		private static void Initialize()
		{
			string text = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Resource";
			if (string.IsNullOrEmpty(text))
			{
				throw new Exception("Неуказан путь к папке Resource. Должен быть способ сделать так, чтобы этот путь был одним из входных параметров библиотекиб оставлен данный метод. Странно проектировать библиотеку под конкретный плагин проекта.");
			}
			string text2;
			if (!Directory.Exists(text))
			{
				text2 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				text2 = Directory.GetParent(text2)?.FullName;
				text = Path.Combine(text2, "Resource");
			}
			ObjectFlowControl.CheckForSyncLockOnValueType(SyncRoot);
			// Double-checked locking: a caller that passed the outer null check waits here, then
			// finds the translator already set, so only one instance is built.
			lock (SyncRoot)
			{
				if (translator == null)
				{
					translator = new MultiLan.MultiLan(Path.Combine(text, "ru.xml"));
				}
			}
		}

		public static string Translate(string text)
		{
			if (translator == null)
			{
				throw new InvalidOperationException("Using translate table before initialization");
			}
			return translator.Translate(text);
		}
}
