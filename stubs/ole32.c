/* Stand-in for Windows' COM class activation (ole32), which these machines lack. Mono calls
   CoCreateInstance for `new CLMTE()`; it is handed to the creation callback that the managed
   stand-in registers. Built as libole32.so by TEWrapper.Stubs.csproj. */
typedef int ( *Creator )( const void *clsid, const void *iid, void **ppv );

static Creator s_Creator;

void RegisterCreator( Creator aCreator )
{
    s_Creator = aCreator;
}

int CoCreateInstance( const void *clsid, void *outer, unsigned int context, const void *iid, void **ppv )
{
    // With no creator registered, no class is: REGDB_E_CLASSNOTREG.
    if( !s_Creator )
    {
        *ppv = 0;
        return (int)0x80040154;
    }
    return s_Creator( clsid, iid, ppv );
}
