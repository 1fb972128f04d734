// Replacement for the GoogleFu data-table library's interfaces: the generated rows and tables in
// src/GoogleFu implement them.
public interface IGoogleFuRow
{
}

public interface IGoogleFuDB
{
}
