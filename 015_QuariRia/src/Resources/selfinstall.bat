@echo off
rem Finishes the updater's update of itself. It runs in the folder "tmpinstall" beside the
rem updater, which holds the new version: it waits until the updater has ended, copies the new
rem files over the updater's folder and starts the updater again.
cd /d "%~dp0"

:wait
tasklist /FI "IMAGENAME eq QuariRia.exe" 2>NUL | find /I "QuariRia.exe" >NUL
if not errorlevel 1 (
    timeout /t 1 /nobreak >NUL
    goto wait
)

xcopy "%~dp0*" "%~dp0.." /E /Y /Q /I
start "" /D "%~dp0.." "%~dp0..\QuariRia.exe"
