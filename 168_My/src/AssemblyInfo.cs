using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Общие сведения об этой сборке предоставляются следующим набором
// набор атрибутов. Измените значения этих атрибутов, чтобы изменить сведения,
// связанные со сборкой.
[assembly: AssemblyTitle("prjOldConnector")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyProduct("prjOldConnector")]
[assembly: AssemblyCopyright("Attribution 4.0;  j.doe")]
[assembly: Guid("23d55251-acbc-4e23-a359-216900c06e38")]

// Версия сборки состоит из приведенных ниже четырех значений:
//
//      Основной номер версии
//      Дополнительный номер версии
//      Номер сборки
//      Номер редакции
//

[assembly: AssemblyVersion("14.3.1.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
