document.title = "JalnoTec offline";
