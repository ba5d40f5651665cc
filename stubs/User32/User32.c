/* Stand-in for User32.dll's MessageBeep, built as libUser32.dll.so so that
   DllImport("User32.dll") finds it. There is no Windows sound device here: it plays nothing and
   returns TRUE, as MessageBeep does when it succeeds. */
int MessageBeep(unsigned int type)
{
    (void)type;
    return 1;
}
