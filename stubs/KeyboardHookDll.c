/* Stand-in for KeyboardHookDll.dll, the Windows keyboard hook that posts key messages to the
   client's UI thread. Nothing is hooked here: under Mono the keys reach UpdateMessageFilter as
   ordinary WM_KEYDOWN/WM_KEYUP messages. */
int InitializeHook(unsigned int thread_id, unsigned int update_msg, unsigned int full_update, unsigned int prior_update)
{
    return 1;
}
