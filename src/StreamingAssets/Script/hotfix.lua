-- Hot-fix script: Update.DoHotFixScript runs it through LuaEnv.DoString at start.
if print then print("hotfix.lua: no fixes in this version") end
