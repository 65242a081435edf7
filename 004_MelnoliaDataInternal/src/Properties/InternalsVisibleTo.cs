using System.Runtime.CompilerServices;

// The provider's tests reach its internal parser and type classes.
[assembly: InternalsVisibleTo("Melnolia.Data.Tests")]
