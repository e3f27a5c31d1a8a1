# Boot script of the core shell: mounts the runtime ($runtime) and its configuration as drives.
New-PSDrive DNRuntime DNRuntime \ -Runtime $runtime
New-PSDrive DNConfiguration DNConfiguration \ -Configuration $runtime.Configuration
Set-Location DNRuntime:\
