-- Moblizza.sdf: the away messages and every stored message. The build runs this with sqlite3.
create table AwayMessages (
    AwayMessageID integer primary key autoincrement,
    AwayMessageText nvarchar(160) not null
);

create table Conversations (
    phoneNumber nvarchar(20) not null,
    messageSender nvarchar(100),
    messageText nvarchar(500) not null,
    messageTimeStamp datetime not null
);

insert into AwayMessages (AwayMessageText) values ('Hi %n, I''m away right now. My phone is keeping you company until I''m back. (%t)');
insert into AwayMessages (AwayMessageText) values ('Sorry %n, I can''t talk at %t. I''ll text you back soon.');
insert into AwayMessages (AwayMessageText) values ('In a meeting since %t. Later, %n!');
