/* Stand-in for the native `game` library: the entry points the code declares. */
#include "game.h"
