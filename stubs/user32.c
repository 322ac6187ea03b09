/* Stand-in for the few user32.dll calls that the client makes and Mono does not serve. */
#include <stdint.h>
#include <pthread.h>

/* GetWindowLong / SetWindowLong: keeps the value set for each window and index. */
#define SLOTS 64
static struct { intptr_t hwnd; int index; int value; } slots[SLOTS];
static int used;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static int find(intptr_t hwnd, int index, int add)
{
    for (int i = 0; i < used; i++)
        if (slots[i].hwnd == hwnd && slots[i].index == index)
            return i;
    if (!add || used == SLOTS)
        return -1;
    slots[used].hwnd = hwnd;
    slots[used].index = index;
    slots[used].value = 0;
    return used++;
}

int GetWindowLong(intptr_t hwnd, int index)
{
    pthread_mutex_lock(&lock);
    int i = find(hwnd, index, 0);
    int value = i < 0 ? 0 : slots[i].value;
    pthread_mutex_unlock(&lock);
    return value;
}

int SetWindowLong(intptr_t hwnd, int index, int value)
{
    pthread_mutex_lock(&lock);
    int i = find(hwnd, index, 1);
    int old = 0;
    if (i >= 0) {
        old = slots[i].value;
        slots[i].value = value;
    }
    pthread_mutex_unlock(&lock);
    return old;
}
