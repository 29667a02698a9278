/* Stand-in for Windows' user32.dll under Mono, built as libuser32.so (the name Mono's P/Invoke probes
   for "user32.dll"). It holds the two window-manager calls the wait windows of RunUpdate and NetHelper make,
   ShowWindowAsync and SetForegroundWindow. Under Mono the forms' own WindowState/Activate show and
   raise the window, so these only report success and leave the window as Windows Forms has it. */
int ShowWindowAsync(void *hWnd, int nCmdShow)
{
    return 1;
}

int SetForegroundWindow(void *hWnd)
{
    return 1;
}
