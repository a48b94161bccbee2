/* Stand-in for the phone's radio interface layer (ril.dll): the cell the radio is on comes from
 * the setting RIL_CELL ("cell-LAC-MCC", e.g. 1234-567-262); without it there is no cell, which
 * the radio reports as cell 0. Replies go through the result callback, as on the phone. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef void (*ResultCallback)(uint32_t code, intptr_t cmd, void *data, uint32_t size, uint32_t param);

typedef struct { ResultCallback result; uint32_t param; } Ril;

intptr_t RIL_Initialize(uint32_t index, ResultCallback result, void *notify, uint32_t classes, uint32_t param, Ril **ril)
{
	*ril = calloc(1, sizeof(Ril));
	(*ril)->result = result;
	(*ril)->param = param;
	return 0;
}

intptr_t RIL_GetCellTowerInfo(Ril *ril)
{
	uint32_t info[19] = { sizeof info };
	const char *cell = getenv("RIL_CELL");
	unsigned id = 0, lac = 0, mcc = 0;
	if (cell && sscanf(cell, "%u-%u-%u", &id, &lac, &mcc) == 3) {
		info[2] = mcc;
		info[4] = lac;
		info[5] = id;
	}
	if (ril && ril->result)
		ril->result(1, 1, info, sizeof info, ril->param);
	return 1;
}

intptr_t RIL_Deinitialize(Ril *ril)
{
	free(ril);
	return 0;
}
