/*
 * Plain data holders for a hard-currency transaction record. Each entry pairs two string keys with
 * collected and spent counts. The structure groups the entries with a creation time, a version
 * number and an environment name.
 */
using System.Collections.Generic;

public class HardCurrencyTransactionEntry
{
    public string hcEntry;
    public string dmEntry;
    public int collected;
    public int spent;

    public HardCurrencyTransactionEntry(string hcEntry, string dmEntry, int collected, int spent)
    {
        this.hcEntry = hcEntry;
        this.dmEntry = dmEntry;
        this.collected = collected;
        this.spent = spent;
    }
}

public class HardCurrencyTransactionsStructure
{
    public string createdAt;
    public int dmVersion;
    public string environmentName;
    public List<HardCurrencyTransactionEntry> hcTransactionList = new List<HardCurrencyTransactionEntry>();
}
