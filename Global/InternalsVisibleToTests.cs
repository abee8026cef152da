// The tests reach the program's internal classes, as the program itself joins them.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("EnvLoader.Tests")]
