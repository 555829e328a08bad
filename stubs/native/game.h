/* Stand-in for the native `game` library: shared declarations. */
#ifndef GAME_STUB_H
#define GAME_STUB_H
#include <stdint.h>

/* Mirrors Dalrovik.Platform.Core.PlatformErrorInternal (sequential: int code; char* message).
   A returned error is malloc'ed, and so is its message: the marshaller frees both. */
typedef struct { int32_t code; char *message; } PlatformErrorInternal;

#endif
