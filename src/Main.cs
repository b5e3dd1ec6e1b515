// Runs the whole program: its only top-level statement calls _SmallBasicProgram._Main.
_SmallBasicProgram._Main();
